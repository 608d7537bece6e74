/*
 * Stores one row of the double simplex table as an array of cells plus an objective flag;
 * SimplexGrid treats the last cell as the free term.
 */
using System.Text;

namespace Fenrobex.CutLog.Simplex
{
    public class SimplexGridRow
    {
        public double[] Variables;
        public bool IsObjective;
        public double Base;
        public double w;
        public double this[int col]
        {
            get { return Variables[col]; }
            set { Variables[col] = value; }
        }

        /// <summary>
        /// The parameterless constructor leaves Variables null, so it must be assigned before the
        /// indexer or ToString is used.
        /// </summary>
        public SimplexGridRow()
        {

        }
        public SimplexGridRow(double[] _variables, bool isObjective)
        {
            Variables = _variables;
            IsObjective = isObjective;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (double d in Variables)
            {
                if (d != 0.0)
                {
                    sb.Append(d.ToString("###0.####").PadRight(1).PadLeft(9));
                }
                else
                {
                    // Zero cells print as a blank nine-character field, as in NewSimplexGridRow.
                    sb.Append(0.0.ToString("####.####").PadRight(1).PadLeft(9));
                }
                sb.Append("|");
            }
            return sb.ToString();
        }
    }
}
