/*
 * Holds the rows of a decimal simplex table together with the current pivot position. Setting
 * either pivot index reads the cell at that position into PivotValue, but only once both indices
 * are non -1. The value therefore reflects the rows at that moment and isn't refreshed when the
 * rows are later replaced. ToString and GetPivot report the pivot only while both indices are set.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Fenrobex.CutLog.Simplex
{
    public class NewSimplexGrid : List<NewSimplexGridRow>
    {
        private int column;

        private int row;

        private decimal val;

        public int PivotColumn
        {
            get
            {
                return this.column;
            }
            set
            {
                // The column is stored before the check, so the cell read uses the new index;
                // while the row is still -1, nothing is read.
                this.column = value;
                if (this.PivotColumn != -1 && this.PivotRow != -1)
                {
                    this.val = this[this.PivotRow].Variables[this.PivotColumn];
                }
            }
        }

        public int PivotRow
        {
            get
            {
                return this.row;
            }
            set
            {
                this.row = value;
                if (this.PivotColumn != -1 && this.PivotRow != -1)
                {
                    this.val = this[this.PivotRow].Variables[this.PivotColumn];
                }
            }
        }

        public decimal PivotValue
        {
            get
            {
                return this.val;
            }
        }

        public NewSimplexGrid()
        {
            // Both indices start at -1, so no cell is read from the empty list.
            this.PivotRow = (this.PivotColumn = -1);
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            if (this.PivotColumn != -1 && this.PivotRow != -1)
            {
                // Printed 1-based. PivotValue is the value captured when the pivot was set, not
                // necessarily the cell now at that position.
                stringBuilder.AppendLine($"Pivot[{this.PivotRow + 1},{this.PivotColumn + 1}]={this.PivotValue}");
            }
            foreach (NewSimplexGridRow item in this)
            {
                stringBuilder.AppendLine(item.ToString());
            }
            stringBuilder.Append(Environment.NewLine);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Вернуть опорный элемент
        /// </summary>
        public Dictionary<int, int> GetPivot()
        {
            // Holds one entry, row mapped to column, when a pivot is set, and is empty otherwise.
            Dictionary<int, int> dictionary = new Dictionary<int, int>();
            if (this.PivotColumn != -1 && this.PivotRow != -1)
            {
                dictionary.Add(this.PivotRow, this.PivotColumn);
                return dictionary;
            }
            return dictionary;
        }
    }
}
