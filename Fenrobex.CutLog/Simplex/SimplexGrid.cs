/*
 * Holds a double-valued simplex table as a list of rows, with the pivot position in public fields
 * and the index of the objective row. Each row keeps its free term as the last entry of Variables,
 * which Result reads to give the value of each basic variable. The indexer takes the column first
 * and the row second. ToString and Result read the first row for the width, so they need at least
 * one row.
 */
using System.Collections.Generic;
using System.Text;


namespace Fenrobex.CutLog.Simplex
{
    /// <summary>
    /// Таблица, довольно-таки грамотно организованная и ужасно неудобная для работы
    /// </summary>
    public class SimplexGrid
    {
        public int PivotColIdx;
        public int PivotRowIdx;

        private List<SimplexGridRow> _rows;

        public List<SimplexGridRow> Rows
        {
            get { return _rows; }
        }

        /// <summary>
        /// Only rows added through this method update ObjectiveRowIdx; rows added straight to Rows
        /// do not.
        /// </summary>
        public void AddSimplexGridRow(SimplexGridRow sgr)
        {
            Rows.Add(sgr);
            setObjectiveRow();
        }

        public int ObjectiveRowIdx;
        private void setObjectiveRow()
        {
            // The first objective row wins. If there is none, ObjectiveRowIdx keeps its previous
            // value, which is 0 at the start.
            for (int i = 0; i < _rows.Count; i++)
            {
                if (_rows[i].IsObjective)
                {
                    ObjectiveRowIdx = i;
                    return;
                }
            }
        }

        public SimplexGrid()
        {
            _rows = new List<SimplexGridRow>();
        }

        public double this[int col, int row]
        {
            get
            {
                return Rows[row][col];
            }
            set
            {
                Rows[row][col] = value;
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // The dashed rule is ten characters for each column plus ten more, and it is printed
            // again above the objective row.
            string cDelimiter = string.Empty.PadLeft(10 * (_rows[0].Variables.Length + 1), '-') + "\r\n";
            // Unlike in NewSimplexGrid, the pivot is printed 0-based with the column first.
            sb.Append(string.Format("pivot[{0},{1}] = {2}", PivotColIdx, PivotRowIdx, this[PivotColIdx, PivotRowIdx]));
            sb.Append("\r\n");
            sb.Append(cDelimiter);
            foreach (SimplexGridRow row in _rows)
            {
                if (row.IsObjective) sb.Append(cDelimiter);
                sb.Append(row.ToString());
                sb.Append("\r\n");
            }
            return sb.ToString();
        }

        public double[] Result
        {
            get
            {
                int rowLen = _rows[0].Variables.Length;
                double[] ret = new double[rowLen];
                // A column counts as basic only when it holds exactly one 1 and zeros elsewhere;
                // its value is then that row's last entry. Example: column [0, 1, 0] with row 1
                // ending in 6 gives 6, while [1, 2, 0] gives 0.
                for (int i = 0; i < rowLen; i++)
                {
                    bool oneFound = false;
                    double val = 0.0;
                    for (int j = 0; j < _rows.Count; j++)
                    {
                        if (this[i, j] != 0)
                        {
                            if (this[i, j] == 1 && oneFound == false)
                            {
                                oneFound = true;
                                val = this[rowLen - 1, j];
                            }
                            else
                            {
                                oneFound = false;
                                val = 0.0;
                                break;
                            }
                        }
                    }
                    ret[i] = val;
                }

                //значення ЦФ на плані max(F(x))
                ret[rowLen - 1] = _rows[_rows.Count - 1].Variables[rowLen - 1];
                // The last slot holds the final entry of the last row rather than a column result.
                return ret;

            }
        }

        public string ResultToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var d in Result)
            {
                // Both branches use the same format, so zero prints as 0 here, unlike the blank
                // zero in the row ToString methods.
                if (d != 0.0)
                {
                    sb.Append(d.ToString("###0.####").PadRight(1).PadLeft(9));
                }
                else
                {
                    sb.Append(0.0.ToString("###0.####").PadRight(1).PadLeft(9));
                }
                sb.Append("|");
            }
            return sb.ToString();
        }
    }
}
