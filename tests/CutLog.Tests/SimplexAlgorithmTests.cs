using Fenrobex.CutLog.Simplex;
using Xunit;

namespace CutLog.Tests
{
    // SimplexAlgorithm on double tableaux; the objective row comes last.
    public class SimplexAlgorithmTests
    {
        private static SimplexGrid grid(params double[][] rows)
        {
            var sg = new SimplexGrid();
            for (int i = 0; i < rows.Length; i++)
            {
                sg.AddSimplexGridRow(new SimplexGridRow(rows[i], i == rows.Length - 1));
            }
            return sg;
        }

        private static int solve(SimplexAlgorithm algorithm, bool maximize)
        {
            int steps = 0;
            while (algorithm.Transform(maximize) == 1 && steps < 10)
            {
                steps++;
            }
            return steps;
        }

        [Fact]
        public void MaximisationReachesTheOptimum()
        {
            // max 3x + 5y with x <= 4, 2y <= 12, 3x + 2y <= 18
            var algorithm = new SimplexAlgorithm(grid(
                new double[] { 1, 0, 1, 0, 0, 4 },
                new double[] { 0, 2, 0, 1, 0, 12 },
                new double[] { 3, 2, 0, 0, 1, 18 },
                new double[] { -3, -5, 0, 0, 0, 0 }));

            Assert.Equal(2, solve(algorithm, true));
            Assert.Equal(2, algorithm.Iterations);
            double[] result = algorithm.Grid.Result;
            Assert.Equal(new[] { 2.0, 6, 2, 0, 0, 36 }, result, new DoubleComparer());
            Assert.Equal("        2|        6|        2|        0|        0|       36|", algorithm.Grid.ResultToString());

            // max 0.5x with x <= 4: a fractional entry enters too
            var fractional = new SimplexAlgorithm(grid(new double[] { 1, 1, 4 }, new double[] { -0.5, 0, 0 }));
            Assert.Equal(1, solve(fractional, true));
            Assert.Equal(new[] { 4.0, 0, 2 }, fractional.Grid.Result, new DoubleComparer());
        }

        [Fact]
        public void RatioTestLeavesOutNegativeEntries()
        {
            // max x + y with x - y <= 2, x + y <= 6: y enters, and only the second row bounds it
            var algorithm = new SimplexAlgorithm(grid(
                new double[] { 1, -1, 1, 0, 2 },
                new double[] { 1, 1, 0, 1, 6 },
                new double[] { -1, -1, 0, 0, 0 }));

            Assert.Equal(1, solve(algorithm, true));
            Assert.Equal(1, algorithm.Grid.PivotRowIdx);
            Assert.Equal(new[] { 0.0, 6, 8, 0, 6 }, algorithm.Grid.Result, new DoubleComparer());
        }

        [Fact]
        public void MinimisationReachesTheOptimum()
        {
            // min 2x + 3y with x + y >= 4, x + 3y >= 6, rows negated; the objective row holds -c
            var algorithm = new SimplexAlgorithm(grid(
                new double[] { -1, -1, 1, 0, -4 },
                new double[] { -1, -3, 0, 1, -6 },
                new double[] { -2, -3, 0, 0, 0 }));

            Assert.Equal(2, solve(algorithm, false));
            Assert.Equal(new[] { 3.0, 1, 0, 0, 9 }, algorithm.Grid.Result, new DoubleComparer());

            // The same with a constant -20 in the objective: the objective row is never the pivot row
            var offset = new SimplexAlgorithm(grid(
                new double[] { -1, -1, 1, 0, -4 },
                new double[] { -1, -3, 0, 1, -6 },
                new double[] { -2, -3, 0, 0, -20 }));
            Assert.Equal(2, solve(offset, false));
            Assert.Equal(new[] { 3.0, 1, 0, 0, -11 }, offset.Grid.Result, new DoubleComparer());
        }

        [Fact]
        public void ATableauWithoutAPivotIsNotTransformed()
        {
            Assert.Equal(0, new SimplexAlgorithm(null).Transform(true));
            var optimal = new SimplexAlgorithm(grid(new double[] { 1, 1, 4 }, new double[] { 0.5, 2, 8 }));
            Assert.Equal(0, optimal.Transform(true));
            Assert.Equal(0, optimal.Transform(false));
            Assert.Equal(0, optimal.Iterations);

            // max x with -x <= 2 is unbounded; min 2x + 3y with x + y <= -4 has no solution
            var unbounded = new SimplexAlgorithm(grid(new double[] { -1, 1, 2 }, new double[] { -1, 0, 0 }));
            Assert.Equal(0, unbounded.Transform(true));
            Assert.Equal(new[] { -1.0, 1, 2 }, unbounded.Grid.Rows[0].Variables);
            Assert.Equal(0, new SimplexAlgorithm(grid(new double[] { 1, 1, 1, -4 }, new double[] { -2, -3, 0, 0 })).Transform(false));
        }

        private class DoubleComparer : System.Collections.Generic.IEqualityComparer<double>
        {
            public bool Equals(double a, double b) => System.Math.Abs(a - b) < 1e-9;
            public int GetHashCode(double d) => 0;
        }
    }
}
