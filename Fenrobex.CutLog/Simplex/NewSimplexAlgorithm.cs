/*
 * Performs one pivot step of the simplex method on a decimal NewSimplexGrid each time Transform is
 * called. Transform returns false when no step is possible, and true once the grid's rows have
 * been replaced by the pivoted ones. It picks the entering column from the objective row, runs the
 * ratio test to pick the pivot row, records both on the grid (which also captures the pivot
 * value), then rebuilds every row from clones. The caller repeats Transform until it returns
 * false. RemoveLastColumns trims trailing columns from every row, also by replacing the rows.
 */
using System;
using System.Collections.Generic;

namespace Fenrobex.CutLog.Simplex
{
    public class NewSimplexAlgorithm
    {
        /// <summary>
        /// Shared with the caller: both methods replace this grid's rows in place, so the caller
        /// sees the results through its own reference.
        /// </summary>
        private NewSimplexGrid simplexGrid;

        private NewSimplexGridRow objectiveRow;

        /// <summary>
        /// Only columns 0 to maxK-1 can enter the basis; the column search never looks at later
        /// columns.
        /// </summary>
        private int maxK;

        public NewSimplexAlgorithm(NewSimplexGrid sg, int _maxK)
        {
            this.simplexGrid = sg;
            this.maxK = _maxK;
        }

        public bool Transform(TransformType transformType)
        {
            // W is cleared first so that a step that stops early, and the last row that the ratio
            // test skips, show 0 rather than a ratio from an earlier step.
            this.simplexGrid.ForEach(delegate (NewSimplexGridRow row)
            {
                row.W = 0.0m;
            });
            this.objectiveRow = this.simplexGrid.Find((NewSimplexGridRow row) => row.IsObjective);
            // PivotRow is reset before PivotColumn is searched, so the grid reads no pivot value
            // while the column keeps changing.
            this.simplexGrid.PivotRow = -1;
            this.simplexGrid.PivotColumn = -1;
            decimal best = 0m;
            if (transformType == TransformType.Min)
            {
                best = decimal.MinValue;
            }
            // Max takes the most negative entry by magnitude and Min the largest positive one;
            // ties keep the first column because the tests are strict. Example: objective [-3, -5,
            // 2] gives column 1 for Max and column 2 for Min.
            for (int i = 0; i < this.maxK; i++)
            {
                decimal entry = this.objectiveRow[i];
                if ((entry < 0m && Math.Abs(entry) > best && transformType == TransformType.Max) || (entry > 0m && entry > best && transformType == TransformType.Min))
                {
                    best = Math.Abs(entry);
                    this.simplexGrid.PivotColumn = i;
                }
            }
            // No candidate column means the objective row is already optimal for this direction.
            if (this.simplexGrid.PivotColumn == -1)
            {
                return false;
            }
            best = decimal.MaxValue;
            // Every row except the last is tested. A row qualifies only with a positive
            // pivot-column entry, and its W is Base / entry. Example: Base 8 over 2 gives W 4,
            // which beats W 5 from 10 over 2; ties keep the earlier row.
            for (int j = 0; j < this.simplexGrid.Count - 1; j++)
            {
                NewSimplexGridRow row = this.simplexGrid[j];
                decimal pivotColumnEntry = row.Variables[this.simplexGrid.PivotColumn];
                if (pivotColumnEntry > 0m)
                {
                    // A division that overflows leaves that row without a ratio instead of ending
                    // the step.
                    try
                    {
                        row.W = row.Base / pivotColumnEntry;
                        if (row.W < best)
                        {
                            best = row.W.Value;
                            // Setting PivotRow while PivotColumn is set makes the grid read that
                            // cell into PivotValue, which the rebuild below divides by.
                            this.simplexGrid.PivotRow = j;
                        }
                    }
                    catch
                    {
                        row.W = null;
                    }
                }
                else
                {
                    row.W = null;
                }
            }
            // No row has a positive entry in the pivot column (the problem is unbounded): the grid
            // is left as it was, apart from W.
            if (this.simplexGrid.PivotRow == -1)
            {
                return false;
            }
            // New rows are built from clones while the old rows stay intact, so every row is
            // reduced with the original pivot row and the order of rows doesn't matter.
            List<NewSimplexGridRow> list = new List<NewSimplexGridRow>();
            for (int k = 0; k < this.simplexGrid.Count; k++)
            {
                NewSimplexGridRow item = (NewSimplexGridRow)this.simplexGrid[k].Clone();
                if (k == this.simplexGrid.PivotRow)
                {
                    for (int l = 0; l < this.simplexGrid[k].Variables.Length; l++)
                    {
                        // The pivot row is divided through by the pivot, which makes its
                        // pivot-column entry 1.
                        item.Variables[l] /= this.simplexGrid.PivotValue;
                    }
                    item.Base /= this.simplexGrid.PivotValue;
                }
                else
                {
                    // Other rows subtract factor times the scaled pivot row. Example: pivot 2,
                    // pivot-row Base 8, factor 3 and Base 10 give 10 - 3*8/2 = -2. The
                    // pivot-column entry is written as 0 directly rather than computed.
                    decimal factor = this.simplexGrid[k].Variables[this.simplexGrid.PivotColumn];
                    item.Base -= factor * this.simplexGrid[this.simplexGrid.PivotRow].Base / this.simplexGrid.PivotValue;
                    for (int m = 0; m < this.simplexGrid[k].Variables.Length; m++)
                    {
                        if (m != this.simplexGrid.PivotColumn)
                        {
                            item.Variables[m] -= factor * this.simplexGrid[this.simplexGrid.PivotRow].Variables[m] / this.simplexGrid.PivotValue;
                        }
                        else
                        {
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

        public bool RemoveLastColumns(int n)
        {
            // Keeps the first Length - n entries of each row together with IsObjective and Base; W
            // is not carried over and becomes null. With n = 0 the rows are copied unchanged; if n
            // exceeds a row's length, the array size is negative and the call throws.
            List<NewSimplexGridRow> list = new List<NewSimplexGridRow>();
            for (int i = 0; i < this.simplexGrid.Count; i++)
            {
                decimal[] variables = new decimal[this.simplexGrid[i].Variables.Length - n];
                for (int j = 0; j < this.simplexGrid[i].Variables.Length - n; j++)
                {
                    variables[j] = this.simplexGrid[i].Variables[j];
                }
                NewSimplexGridRow item = new NewSimplexGridRow(variables, this.simplexGrid[i].IsObjective, this.simplexGrid[i].Base);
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
