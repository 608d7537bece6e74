/*
 * Solves a small linear program on NewSimplexGrid tableaux with NewSimplexAlgorithm. It checks
 * each pivot step, the ratio column W, the limit on entering columns, column removal and the
 * grid's text form. The helper builds three constraint rows with slack columns 2 to 4, plus an
 * objective row signed so that Max and Min reach the same point.
 */
using System.Collections.Generic;
using System.Linq;
using Fenrobex.CutLog.Simplex;
using Xunit;

namespace CutLog.Tests
{
    // NewSimplexAlgorithm on decimal tableaux; the objective row comes last.
    public class NewSimplexAlgorithmTests
    {
        // x <= 4, 2y <= 12, 3x + 2y <= 18, objective row 'sign' * (3x + 5y)
        private static NewSimplexGrid grid(decimal sign)
        {
            return new NewSimplexGrid
            {
                new NewSimplexGridRow(new decimal[] { 1, 0, 1, 0, 0 }, false, 4),
                new NewSimplexGridRow(new decimal[] { 0, 2, 0, 1, 0 }, false, 12),
                new NewSimplexGridRow(new decimal[] { 3, 2, 0, 0, 1 }, false, 18),
                new NewSimplexGridRow(new decimal[] { 3 * sign, 5 * sign, 0, 0, 0 }, true, 0),
            };
        }

        /// <summary>
        /// Two Transform calls reach the optimum, and the first pivots row 1, column 1 (y). A third
        /// call answers false with no pivot left.
        /// </summary>
        private static void solve(NewSimplexGrid sg, TransformType type)
        {
            var algorithm = new NewSimplexAlgorithm(sg, 5);
            Assert.True(algorithm.Transform(type));
            Assert.Equal(new Dictionary<int, int> { { 1, 1 } }, sg.GetPivot());
            Assert.True(algorithm.Transform(type));
            Assert.False(algorithm.Transform(type));
            Assert.Empty(sg.GetPivot());
        }

        [Fact]
        public void MaxPivotsTheMostNegativeEntryToTheOptimum()
        {
            NewSimplexGrid sg = grid(-1);
            solve(sg, TransformType.Max);
            // x = 2 (row 3), y = 6 (row 2), slack 2 (row 1), z = 36
            Assert.Equal(new decimal[] { 2, 6, 2, 36 }, sg.Select(r => r.Base));
            // In the final objective row, x and y have reduced cost 0 and the second and third
            // slacks have 1.5 and 1, so 1.5 × 12 + 1 × 18 = 36.
            Assert.Equal(new decimal[] { 0, 0, 0, 1.5m, 1 }, sg[3].Variables);
        }

        [Fact]
        public void MinPivotsTheLargestPositiveEntryToTheOptimum()
        {
            NewSimplexGrid sg = grid(1);
            solve(sg, TransformType.Min);
            Assert.Equal(new decimal[] { 2, 6, 2, -36 }, sg.Select(r => r.Base));
        }

        [Fact]
        public void RatioTestSkipsRowsWithoutAPositiveEntry()
        {
            NewSimplexGrid sg = grid(-1);
            new NewSimplexAlgorithm(sg, 5).Transform(TransformType.Max);
            // W holds each row's ratio, Base divided by its entry in the entering column y. Row 0
            // has entry 0 and gets null, rows 1 and 2 give 12 / 2 = 6 and 18 / 2 = 9, and the
            // objective row shows 0.
            Assert.Equal(new decimal?[] { null, 6, 9, 0 }, sg.Select(r => r.W));
            // Only the first maxK columns may enter: x alone is searched here
            NewSimplexGrid onlyX = grid(-1);
            new NewSimplexAlgorithm(onlyX, 1).Transform(TransformType.Max);
            // With maxK 1 only x may enter. Row 0 bounds it at 4, so x's column becomes a unit
            // column there and the objective reaches 3 × 4 = 12.
            Assert.Equal(new decimal[] { 1, 0, 0, 0 }, onlyX.Select(r => r[0]));
            Assert.Equal(12m, onlyX[3].Base);
            // max x with -x <= 2: no row bounds x, so nothing is pivoted
            var unbounded = new NewSimplexGrid
            {
                new NewSimplexGridRow(new decimal[] { -1, 1 }, false, 2),
                new NewSimplexGridRow(new decimal[] { -1, 0 }, true, 0),
            };
            // x's only constraint entry is negative, so no row passes the ratio test. Transform
            // answers false and leaves the tableau unchanged.
            Assert.False(new NewSimplexAlgorithm(unbounded, 1).Transform(TransformType.Max));
            Assert.Equal(new decimal[] { -1, 1 }, unbounded[0].Variables);
        }

        [Fact]
        public void RemoveLastColumnsKeepsBaseAndObjective()
        {
            NewSimplexGrid sg = grid(-1);
            sg[1].W = 6;
            // Removing three columns drops the slacks and leaves x and y. Base and the objective
            // flag stay, and W is cleared.
            new NewSimplexAlgorithm(sg, 5).RemoveLastColumns(3);
            Assert.Equal(new decimal[] { 0, 2 }, sg[1].Variables);
            Assert.Equal(12m, sg[1].Base);
            Assert.Null(sg[1].W);
            Assert.True(sg[3].IsObjective);
        }

        [Fact]
        public void GridPrintsTheSetPivotOneBased()
        {
            NewSimplexGrid sg = grid(-1);
            Assert.Empty(sg.GetPivot());
            sg.PivotRow = 2;
            sg.PivotColumn = 0;
            Assert.Equal(3m, sg.PivotValue);
            Assert.Equal(new Dictionary<int, int> { { 2, 0 } }, sg.GetPivot());
            string[] lines = sg.ToString().Split(new[] { System.Environment.NewLine }, System.StringSplitOptions.None);
            // The header prints the pivot one-based, so row index 2 and column 0 appear as [3,1].
            Assert.Equal("Pivot[3,1]=3", lines[0]);
            Assert.Equal("        1|         |        1|         |         |   |        4|   ---   |", lines[1]);
            Assert.Equal("       -3|       -5|         |         |         | 1 |        0|   ---   |", lines[4]);
        }
    }
}
