using System;
using System.Collections.Generic;

namespace Fenrobex.CutLog.Simplex
{
    /// <summary>
    /// Decimal tableau pivoting. Rows sit in simplexGrid. Only the first maxK columns are searched
    /// for the entering column.
    /// </summary>
    public class NewSimplexAlgorithm
    {
        private NewSimplexGrid simplexGrid;

        private NewSimplexGridRow objectiveRow;

        private int maxK;

        public NewSimplexAlgorithm(NewSimplexGrid sg, int _maxK)
        {
            this.simplexGrid = sg;
            this.maxK = _maxK;
        }

        public bool Transform(TransformType transformType)
        {
            // Clears ratios from the previous pass so the printed grid shows only this step's
            // ratio test.
            this.simplexGrid.ForEach(delegate (NewSimplexGridRow row)
            {
                NewSimplexGridRow newSimplexGridRow = row;
                decimal num = 0.0m;
                newSimplexGridRow.W = num;
            });
            this.objectiveRow = this.simplexGrid.Find((NewSimplexGridRow row) => row.IsObjective);
            // Resets the pivot to -1 first, so PivotValue is not recalculated from indices left
            // over from the last step.
            this.simplexGrid.PivotRow = -1;
            this.simplexGrid.PivotColumn = -1;
            decimal b = 0m;
            if (transformType == TransformType.Min)
            {
                b = decimal.MinValue;
            }
            for (int i = 0; i < this.maxK; i++)
            {
                decimal num2 = this.objectiveRow[i];
                if (((num2 < 0m && Math.Abs(num2) > b && transformType == TransformType.Max) || (num2 > 0m && num2 > b && transformType == TransformType.Min)))
                {
                    b = Math.Abs(num2);
                    this.simplexGrid.PivotColumn = i;
                }
            }
            // No entering column was found. The grid is left as it was, apart from W being
            // cleared.
            if (this.simplexGrid.PivotColumn == -1)
            {
                return false;
            }
            b = decimal.MaxValue;
            // Count - 1 leaves the last row out of the ratio test. Only a positive entry in the
            // pivot column gets a ratio, e.g. Base 12 over 4 gives W = 3. Every other row gets W =
            // null.
            for (int j = 0; j < this.simplexGrid.Count - 1; j++)
            {
                NewSimplexGridRow row2 = this.simplexGrid[j];
                decimal num3 = row2.Variables[this.simplexGrid.PivotColumn];
                if (num3 > 0m)
                {
                    try
                    {
                        row2.W = row2.Base / num3;
                        if (row2.W < b)
                        {
                            b = row2.W.Value;
                            this.simplexGrid.PivotRow = j;
                        }
                    }
                    catch
                    {
                        row2.W = null;
                    }
                }
                else
                {
                    row2.W = null;
                }
            }
            // No row has a positive entry in the pivot column (the problem is unbounded): the grid
            // is left as it was, apart from W.
            if (this.simplexGrid.PivotRow == -1)
            {
                return false;
            }
            // Builds the next tableau from clones. Every update then reads the old rows and the
            // PivotValue cached from them, not values that were already rescaled in place.
            List<NewSimplexGridRow> list = new List<NewSimplexGridRow>();
            for (int k = 0; k < this.simplexGrid.Count; k++)
            {
                NewSimplexGridRow item = (NewSimplexGridRow)this.simplexGrid[k].Clone();
                if (k == this.simplexGrid.PivotRow)
                {
                    for (int l = 0; l < this.simplexGrid[k].Variables.Length; l++)
                    {
                        item.Variables[l] /= this.simplexGrid.PivotValue;
                    }
                    item.Base /= this.simplexGrid.PivotValue;
                }
                else
                {
                    decimal num4 = this.simplexGrid[k].Variables[this.simplexGrid.PivotColumn];
                    // Uses the pivot row's old Base divided by the pivot value. This matches the
                    // step applied to each variable below.
                    item.Base -= num4 * this.simplexGrid[this.simplexGrid.PivotRow].Base / this.simplexGrid.PivotValue;
                    for (int m = 0; m < this.simplexGrid[k].Variables.Length; m++)
                    {
                        if (m != this.simplexGrid.PivotColumn)
                        {
                            item.Variables[m] -= num4 * this.simplexGrid[this.simplexGrid.PivotRow].Variables[m] / this.simplexGrid.PivotValue;
                        }
                        else
                        {
                            // Sets the pivot column to an exact zero instead of subtracting, so no
                            // rounding residue is left.
                            item.Variables[m] = 0.0m;
                        }
                    }
                }
                list.Add(item);
            }
            this.simplexGrid.Clear();
            list.ForEach(delegate (NewSimplexGridRow row)
            {
                this.simplexGrid.Add(row);
            });
            return true;
        }

        /// <summary>
        /// Keeps the first Length - n entries of every row, along with Base and IsObjective. W is
        /// not carried over. An n larger than a row's length throws.
        /// </summary>
        public bool RemoveLastColumns(int n)
        {
            List<NewSimplexGridRow> list = new List<NewSimplexGridRow>();
            for (int i = 0; i < this.simplexGrid.Count; i++)
            {
                decimal[] array = new decimal[this.simplexGrid[i].Variables.Length - n];
                for (int j = 0; j < this.simplexGrid[i].Variables.Length - n; j++)
                {
                    array[j] = this.simplexGrid[i].Variables[j];
                }
                NewSimplexGridRow item = new NewSimplexGridRow(array, this.simplexGrid[i].IsObjective, this.simplexGrid[i].Base);
                list.Add(item);
            }
            this.simplexGrid.Clear();
            list.ForEach(delegate (NewSimplexGridRow row)
            {
                this.simplexGrid.Add(row);
            });
            return true;
        }

    }

}
