/*
 * Writes an xlsx through OpenXMLWrapper the way an export would, then reopens it to check sheet
 * order, cell order, typed reads, styles and an inserted image. It also checks the column-name and
 * address helpers and the PDF converter's refusal of an empty path. StreamExtensions reads a whole
 * stream into an array for the image comparison.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Fenrobex.CutLog.OpenXML;
using Xunit;
using Dspr = DocumentFormat.OpenXml.Drawing.Spreadsheet;

namespace CutLog.Tests
{
    // OpenXMLWrapper as an exporting caller uses it.
    public class OpenXMLWrapperTests
    {
        /// <summary>
        /// A 3×2 PNG at 96 dpi, so each pixel of width becomes 9525 EMU in the drawing's extent.
        /// </summary>
        private static byte[] png()
        {
            using (var bitmap = new Bitmap(3, 2))
            using (var ms = new MemoryStream())
            {
                bitmap.SetResolution(96, 96);
                bitmap.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }

        [Fact]
        public void AWorkbookIsWrittenAndReadBack()
        {
            string file = Path.Combine(Host.TempFolder(), "export.xlsx");
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // de-DE writes a comma as the decimal separator, which reveals which constructors
            // format invariantly. The caller's culture is restored in finally.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                using (var xlsx = new OpenXMLWrapper(file, FileMode.Create))
                {
                    // AddSheet only records the sheet: the caller appends it to the workbook's Sheets
                    Sheets sheets = xlsx._WorkbookPart.Workbook.AppendChild(new Sheets());
                    sheets.Append(xlsx.AddSheet(1, "Boards", new Columns(new Column { Min = 1, Max = 1, Width = 20, CustomWidth = true })));
                    sheets.Append(xlsx.AddSheet(2, "Empty"));
                    SharedStringTablePart strings = xlsx._WorkbookPart.AddNewPart<SharedStringTablePart>();
                    strings.SharedStringTable = new SharedStringTable(new SharedStringItem(new Text("Board")));

                    WorksheetPart part = xlsx.WorkSheetParts[1];
                    // Inserting AA, C, A and B out of order must still leave row 1 as A1, B1, C1,
                    // AA1. That is column order, not text order, since AA sorts before C as text.
                    foreach (string column in new[] { "AA", "C", "A", "B" })
                    {
                        xlsx.InsertCellInWorksheet(column, 1, part);
                    }
                    // A second insert at A1 returns the existing cell instead of adding a new one,
                    // as row 1 reads back with only four cells.
                    Cell a1 = xlsx.InsertCellInWorksheet("A", 1, part);
                    a1.CellValue = new CellValue("0");
                    a1.DataType = CellValues.SharedString;
                    // CellValues.Number writes 1.5 invariantly, while CellValues.String writes it
                    // in the current culture as 1,5. E2 has no data type and still reads back as a
                    // number.
                    xlsx.SheetDatas[1].Append(new Row(xlsx.ConstructCell(1.5, CellValues.Number, "A2"), xlsx.ConstructCellBodyNumber(2.25m, "B2"), xlsx.ConstructCellFormulaNumber("A2+B2", "C2"), xlsx.ConstructCell(1.5, CellValues.String, "D2"), new Cell(new CellValue("0.5")) { CellReference = "E2" }) { RowIndex = 2 });
                    xlsx.InsertImage(1, png(), 2, 3);
                }

                using (var xlsx = new OpenXMLWrapper(file, FileMode.Open))
                {
                    Assert.Equal(new[] { "Boards", "Empty" }, xlsx._WorkbookPart.Workbook.Sheets.Elements<Sheet>().Select(s => s.Name.Value));
                    WorksheetPart part = (WorksheetPart)xlsx._WorkbookPart.GetPartById(xlsx._WorkbookPart.Workbook.Sheets.Elements<Sheet>().First().Id);
                    Row[] rows = part.Worksheet.GetFirstChild<SheetData>().Elements<Row>().ToArray();
                    Assert.Equal(new[] { "A1", "B1", "C1", "AA1" }, rows[0].Elements<Cell>().Select(c => c.CellReference.Value));
                    Cell[] cells = rows[1].Elements<Cell>().ToArray();
                    Assert.Equal("Board", xlsx.GetCellValue<string>(xlsx._SpreadsheetDocument, rows[0].Elements<Cell>().First()));
                    Assert.Equal("1.5", cells[0].CellValue.Text);
                    Assert.Equal(1.5m, xlsx.GetCellValue<decimal>(xlsx._SpreadsheetDocument, cells[0]));
                    Assert.Equal(2.25, xlsx.GetCellValue<double>(xlsx._SpreadsheetDocument, cells[1]));
                    Assert.Equal("1,5", cells[3].CellValue.Text);
                    Assert.Equal(0.5, xlsx.GetCellValue<double>(xlsx._SpreadsheetDocument, cells[4]));
                    // The plain and formula numbers get style index 0 and the body number gets 1.
                    // The body number's cell format uses border 1 in the stylesheet.
                    Assert.Equal(new uint[] { 0, 1, 0 }, cells.Take(3).Select(c => c.StyleIndex.Value));
                    Assert.Equal("A2+B2", cells[2].CellFormula.Text);
                    // The formula cell holds no computed value, so reading it as decimal gives 0.
                    Assert.Equal(0m, xlsx.GetCellValue<decimal>(xlsx._SpreadsheetDocument, cells[2]));
                    Assert.Equal(1u, xlsx._WorkbookPart.WorkbookStylesPart.Stylesheet.CellFormats.Elements<CellFormat>().ElementAt((int)CutLogStyleIndex.BodyNumber).BorderId.Value);

                    Dspr.OneCellAnchor anchor = part.DrawingsPart.WorksheetDrawing.Elements<Dspr.OneCellAnchor>().Single();
                    Assert.Equal(new[] { "1", "2" }, new[] { anchor.FromMarker.ColumnId.Text, anchor.FromMarker.RowId.Text });
                    Assert.Equal(3 * 9525L, anchor.Extent.Cx.Value);
                    Assert.Equal(png(), part.DrawingsPart.ImageParts.Single().GetStream().ReadAllBytes());
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ColumnNamesAndAddresses()
        {
            var xlsx = new OpenXMLWrapper(Path.Combine(Host.TempFolder(), "a.xlsx"), FileMode.Create);
            // Column numbers are one-based: 0 gives an empty name, 27 gives AA, 702 gives ZZ and
            // 703 gives AAA.
            Assert.Equal(new[] { "", "A", "Z", "AA", "AB", "ZZ", "AAA" }, new[] { 0, 1, 26, 27, 28, 702, 703 }.Select(xlsx.GetExcelColumnName));
            Assert.Equal(new[] { "B3", "Z1", "AB12" }, new[] { xlsx.ExcelAddress(3, 2), xlsx.ExcelAddress(1, 26), xlsx.ExcelAddress(12, 28) });
            Assert.Equal("$AA$7", xlsx.ExcelAddressFixed(7, 27));
            // ExcelGetRowAndColumn returns the column first and the row second, and accepts lower
            // case. With $ signs, the column comes out as 0.
            Assert.Equal((28, 12), OpenXMLWrapper.ExcelGetRowAndColumn("ab12"));
            Assert.Equal((2, 3), OpenXMLWrapper.ExcelGetRowAndColumn("B3"));
            Assert.Equal((0, 3), OpenXMLWrapper.ExcelGetRowAndColumn("$B$3"));
            xlsx.Dispose();
        }

        [Fact]
        public void PdfConversionRefusesAnEmptyPath()
        {
            var xlsx = new OpenXMLWrapper(Path.Combine(Host.TempFolder(), "b.xlsx"), FileMode.Create);
            Assert.False(xlsx.ConvertXLSXkToPdf(""));
            Assert.False(xlsx.ConvertXLSXkToPdf(null));
            xlsx.Dispose();
        }
    }

    internal static class StreamExtensions
    {
        /// <summary>
        /// Disposes the given stream as well, so callers should pass only a stream they no longer
        /// need.
        /// </summary>
        public static byte[] ReadAllBytes(this Stream stream)
        {
            using (stream)
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
