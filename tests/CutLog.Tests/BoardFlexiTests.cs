using System;
using System.IO;
using System.Xml.Serialization;
using Fenrobex.CutLog.Optimization;
using Xunit;

namespace CutLog.Tests
{
    // BoardFlexi, a 100 x 50 mm board 4 m long on its BoardSize base.
    public class BoardFlexiTests
    {
        private static BoardFlexi board(double maxRounding = 20)
        {
            return new BoardFlexi(100, 50, 4) { Product = new Product { MaxRounding = maxRounding, PriceMiddle = 100, PriceMiddleW = 80, PriceSide = 60, PriceSideW = 50 } };
        }

        [Fact]
        public void WaneOfAStraightLogIsWorkedOutAsByHand()
        {
            BoardFlexi b = board();
            Assert.Equal(0.02, b.Volume, 12);
            Assert.Equal(100 * 0.02, b.PriceMiddleBoard, 12);

            // Log of 200 mm, board face at 90 mm from the pith: each outer corner loses the part of
            // the 50 x 90 mm corner square outside the circle of 100 mm radius.
            Assert.False(b.CountRounding(180, 0.1, 1, false, 0, 200, 200));

            double r = 0.1, h = 0.05, x = 0.09, a = Math.Sqrt(r * r - h * h);
            Func<double, double> integral = t => (t * Math.Sqrt(r * r - t * t) + r * r * Math.Asin(t / r)) / 2;
            double wane = h * (x - a) - (integral(x) - integral(a));
            Assert.Equal(wane, b.DeltaSawFront, 12);
            Assert.Equal(0.02 - 2 * wane * 4, b.Volume, 12);
            Assert.Equal(4, b.Length);
            Assert.True(b.IsWaney);
            Assert.Equal(80 * b.Volume, b.PriceMiddleBoard, 12);
            Assert.Equal(50, b.PriceSideT);
        }

        [Fact]
        public void ATaperedLogShortensTheBoardToARoundedLength()
        {
            BoardFlexi b = board();
            // SED 160, LED 200 over 4 m: the diameter of 178 mm is reached 2.2 m from the large end
            Assert.False(b.CountRounding(178, 0.5, 1, false, 0, 160, 200));
            Assert.Equal(2.0, b.Length, 12);
            Assert.True(b.IsWaney);
            // 2 m of the plain 0.01 m3 less the wane, whose exact integral along the taper is 0.009694
            Assert.InRange(b.Volume, 0.00965, 0.0097);
        }

        [Fact]
        public void ASurplusWaneShortensTheBoardUntilTheEdgeFits()
        {
            var b = new BoardFlexi(140, 50, 6) { Product = new Product { MaxRounding = 20 } };
            // SED 180, LED 240 over 6 m, face at 80 mm: 23.4 mm of wane at the small end is over
            // 20 mm, so the board is cut back to 5 m, where the log's radius of 95 mm is over 80 mm
            Assert.False(b.CountRounding(160, 0.5, 2, false, 0.001, 180, 240));
            Assert.Equal(5.0, b.Length, 12);
            Assert.True(b.IsWaney);
            // 5 m of the plain 0.035 m3 less the wane, whose exact integral along the taper is 0.034799
            Assert.InRange(b.Volume, 0.03475, 0.0348);
        }

        [Fact]
        public void FailuresLeaveTheBoardNotWaney()
        {
            BoardFlexi b = board();
            Assert.True(b.CountRounding(210, 0.1, 1, false, 0, 200, 200));
            Assert.False(b.IsWaney);
            Assert.Equal(60, b.PriceSideT);
            Assert.True(b.CountRounding(178, 0.5, 2.5, false, 0, 160, 200));
            Assert.True(board(0).CountRounding(180, 0.1, 1, false, 0, 200, 200));
            Assert.True(board(2).CountRounding(180, 0.1, 1, false, 0, 200, 200));
            Assert.True(board().CountRounding(180, 0.1, 1, true, 0.001, 200, 200));
            Assert.False(board(3.3975).CountRounding(180, 0.1, 1, true, 0.001, 200, 200));
        }

        [Fact]
        public void VolumeQtyIsRoundedToFourDecimals()
        {
            var b = new BoardFlexi(100, 25, 2.33) { QTY = 3 };
            Assert.Equal(0.0175, b.VolumeQTY);
        }

        [Fact]
        public void CopyOverAndCloneCarryTheBoard()
        {
            BoardFlexi b = board();
            b.WidthI = 90;
            b.ThicknessI = 45;
            b.QTY = 2;
            b.SizeUniqueID = 7;
            b.CountRounding(180, 0.1, 1, false, 0, 200, 200);

            var copy = new BoardFlexi();
            b.CopyOver(copy);
            Assert.Equal(new object[] { 100.0, 50.0, 4.0, 90.0, 45.0, b.Product, true, (byte)2, 7, b.DeltaSawFront }, new object[] { copy.Width, copy.Thickness, copy.Length, copy.WidthI, copy.ThicknessI, copy.Product, copy.IsWaney, copy.QTY, copy.SizeUniqueID, copy.DeltaSawFront });
            Assert.Equal(0.02, copy.Volume, 12);
            Assert.Equal(0.09 * 0.045 * 4, copy.VolumeI, 12);

            int clones = BoardFlexi.CloneCount;
            var clone = (BoardFlexi)b.Clone();
            Assert.Equal(clones + 1, BoardFlexi.CloneCount);
            Assert.Equal(b.Volume, clone.Volume);
            Assert.Same(b.Product, clone.Product);
        }

        [Fact]
        public void XmlRoundTripKeepsSizesProductAndAttributes()
        {
            BoardFlexi b = board();
            b.QTY = 4;
            b.IsWaney = true;
            b.SizeUniqueID = 12;
            var serializer = new XmlSerializer(typeof(BoardFlexi));
            var text = new StringWriter();
            serializer.Serialize(text, b);

            var back = (BoardFlexi)serializer.Deserialize(new StringReader(text.ToString()));
            Assert.Equal(new object[] { 100.0, 50.0, 4.0, (byte)4, true, 12, 20.0, 80.0 }, new object[] { back.Width, back.Thickness, back.Length, back.QTY, back.IsWaney, back.SizeUniqueID, back.Product.MaxRounding, back.Product.PriceMiddleW });
            Assert.Equal(0.02, back.Volume, 12);
            Assert.Equal("50x100/4 (ID:12)", back.ToString());
        }
    }
}
