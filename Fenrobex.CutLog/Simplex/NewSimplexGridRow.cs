/*
 * Stores one row of the decimal simplex table: its coefficients, an objective flag, the free term
 * in Base, and the last ratio-test result in W. W is null when the row had no ratio. Clone copies
 * the coefficient array, so an algorithm can change the copy while the original row keeps its
 * values.
 */
using System;
using System.Text;

namespace Fenrobex.CutLog.Simplex
{

    public class NewSimplexGridRow : ICloneable
    {
        public decimal[] Variables;

        public bool IsObjective;

        public decimal Base;

        public decimal? W;

        public decimal this[int col]
        {
            get
            {
                return this.Variables[col];
            }
            set
            {
                this.Variables[col] = value;
            }
        }

        public NewSimplexGridRow(decimal[] _variables, bool isObjective, decimal _base)
        {
            this.Variables = _variables;
            this.IsObjective = isObjective;
            this.Base = _base;
        }

        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (decimal cell in this.Variables)
            {
                double value = (double)cell;
                if (value != 0.0)
                {
                    // Cells are printed with up to four decimals, right-aligned in nine
                    // characters.
                    stringBuilder.Append(value.ToString("###0.####").PadRight(1).PadLeft(9));
                }
                else
                {
                    // This format has only # placeholders, so zero prints as an empty string.
                    // PadRight(1) turns that into one space, and PadLeft widens the blank field to
                    // nine.
                    stringBuilder.Append(0.0.ToString("####.####").PadRight(1).PadLeft(9));
                }
                stringBuilder.Append("|");
            }
            stringBuilder.Append(this.IsObjective ? " 1 |" : "   |");
            stringBuilder.Append(this.Base.ToString("###0.####").PadRight(1).PadLeft(9));
            stringBuilder.Append("|");
            // Rows without a ratio show dashes in place of W.
            stringBuilder.Append(!this.W.HasValue ? "   ---   " : this.W.Value.ToString("###0.####").PadRight(1).PadLeft(9));
            stringBuilder.Append("|");
            return stringBuilder.ToString();
        }

        public object Clone()
        {
            return new NewSimplexGridRow((decimal[])this.Variables.Clone(), this.IsObjective, this.Base)
            {
                W = this.W
            };
        }
    }
}
