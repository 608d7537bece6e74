/*
 * Checks the three ILengthRounding strategies on sample lengths. Base returns its input, List
 * snaps down to the longest listed length not above the input, and Nearest rounds down to a
 * multiple of its step.
 */
using System.Collections.Generic;
using Fenrobex.CutLog.Optimization;
using Xunit;

namespace CutLog.Tests
{
    // The three ILengthRounding classes.
    public class LengthRoundingTests
    {
        [Fact]
        public void EachRoundingRoundsAsItsNameSays()
        {
            ILengthRounding[] roundings = { new LengthRounding_Base(), new LengthRounding_List(new[] { 3.0, 4.5, 4.0 }), new LengthRounding_Nearest(0.1) };
            Assert.Equal(new[] { 4.47, 4.0, 4.4 }, System.Array.ConvertAll(roundings, r => r.RoundLength(4.47)));
        }

        [Fact]
        public void ListGivesTheLongestFittingLengthOrZero()
        {
            var list = new LengthRounding_List(new List<double> { 3.0, 5.4, 4.5 });
            Assert.Equal(5.4, list.RoundLength(5.4));
            // 5.39 is below 5.4, so the next listed length down, 4.5, is taken. Below every listed
            // length, or with an empty list, the answer is 0.
            Assert.Equal(4.5, list.RoundLength(5.39));
            Assert.Equal(0, list.RoundLength(2.99));
            Assert.Equal(0, new LengthRounding_List(new double[0]).RoundLength(10));
        }

        [Fact]
        public void NearestRoundsDownToAMultipleWithoutBinaryError()
        {
            var nearest = new LengthRounding_Nearest(0.3);
            Assert.Equal(3.3, nearest.RoundLength(3.3));
            // 3.59 / 0.3 = 11.96, which floors to 11 steps and gives 3.3 exactly, with no
            // floating-point residue. A zero step throws.
            Assert.Equal(3.3, nearest.RoundLength(3.59));
            Assert.Equal(0, nearest.RoundLength(0.29));
            Assert.Throws<System.DivideByZeroException>(() => new LengthRounding_Nearest(0).RoundLength(1));
        }
    }
}
