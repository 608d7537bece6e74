/*
 * Builds a sawing set with one log, its pattern bytes, results and one board, plus empty Settings
 * and one Boxes entry. It then writes the set to XML with XmlSerializer, reads it back and writes
 * it again. Both texts must match, and a few values are checked on the object that was read back.
 */
using System.IO;
using System.Xml.Serialization;
using Fenrobex.CutLog.Optimization.UPS.SawingSet.v1_0;
using Xunit;

namespace CutLog.Tests
{
    // A LogSawing_v1.0 document written and read back with XmlSerializer.
    public class SawingSetTests
    {
        [Fact]
        public void ADocumentIsReadBackAsItWasWritten()
        {
            // Every nested part is filled so that each one takes part in the round trip.
            var set = new SawingSet
            {
                Sawings = new[]
                {
                    new Sawing
                    {
                        Log = new Log { Group = "G1", Species = "Spruce", MiddleBoard = "M50x100", Length = 4.2, Sed = 240, Taper = 1.1, Volume = 0.21 },
                        Pattern = new byte[] { 1, 2, 3, 255 },
                        Results = new Results { TimberVolume = 0.12, Yield = 57.1, ChipsVolume = 0.05 },
                        Boards = new[] { new Board { Size = "B50x100", Length = 4.2, Position = BoardPosition.Middle, Thickness = 50, Width = 100, Volume = 0.021, BoardPrice = 12.5m } },
                    },
                },
                Settings = new Settings(),
                Boxes = new[] { new Boxes() },
            };
            var serializer = new XmlSerializer(typeof(SawingSet));
            var written = new StringWriter();
            serializer.Serialize(written, set);

            // The same serializer instance is used both to write and to read the document.
            var back = (SawingSet)serializer.Deserialize(new StringReader(written.ToString()));
            var rewritten = new StringWriter();
            serializer.Serialize(rewritten, back);

            // The first and second XML texts must be the same, so every member that was written is
            // read back.
            Assert.Equal(written.ToString(), rewritten.ToString());
            // Spot checks on the byte array, the decimal price and a nested string, because these
            // show the read-back object itself.
            Assert.Equal(new byte[] { 1, 2, 3, 255 }, back.Sawings[0].Pattern);
            Assert.Equal(12.5m, back.Sawings[0].Boards[0].BoardPrice);
            Assert.Equal("Spruce", back.Sawings[0].Log.Species);
            // The empty Settings and the single empty Boxes entry must still be there after the
            // round trip.
            Assert.NotNull(back.Settings);
            Assert.Single(back.Boxes);
        }
    }
}
