/*
 * Wraps an Open XML spreadsheet package so workbooks can be built and read, with helpers around
 * it. One shared pair of file dialogs supplies file names, and the FileMode constructor takes the
 * name from the open or save dialog, so a dialog is normally shown first. After construction,
 * AddSheet creates worksheet parts and records them in three dictionaries keyed by the caller's
 * sheet id, and InsertImage reads from those dictionaries. The ConstructCell methods build cells
 * whose style indexes point into the stylesheet from GenerateStylesheet. Other helpers read typed
 * cell values, convert between column numbers, letters and references, and export a saved workbook
 * to PDF through Excel automation.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Color = DocumentFormat.OpenXml.Spreadsheet.Color;
using Font = DocumentFormat.OpenXml.Spreadsheet.Font;
using Dspr = DocumentFormat.OpenXml.Drawing.Spreadsheet;
using Excel = Microsoft.Office.Interop.Excel;

namespace Fenrobex.CutLog.OpenXML
{
	public class OpenXMLWrapper : IDisposable
	{
		private bool disposed = false;

		public SpreadsheetDocument _SpreadsheetDocument { get; protected set; }
		public WorkbookPart _WorkbookPart { get; protected set; }
		/// <summary>
		/// These three dictionaries are keyed by the sheetID passed to AddSheet and are filled only
		/// there, so InsertImage can find only sheets that were added through AddSheet.
		/// </summary>
		public Dictionary<int, WorksheetPart> WorkSheetParts { get; private set; }
		public Dictionary<int, Sheet> Sheets { get; private set; }
		public Dictionary<int, SheetData> SheetDatas { get; private set; }

		/// <summary>
		/// The dialogs are static, so every instance and caller shares one open dialog and one save
		/// dialog, along with the last names chosen in them.
		/// </summary>
		private static OpenFileDialog openFileDialog1;
		private static SaveFileDialog saveFileDialog1;

		/// <summary>
		/// This returns whatever name the dialog currently holds, which is the placeholder set in
		/// the static constructor until the user picks a file.
		/// </summary>
		public static string OpenFileName { get { return openFileDialog1.FileName; } }
		public static string SaveFileName { get { return saveFileDialog1.FileName; } }
		/// <summary>
		/// The open dialog accepts only an existing .xlsx or .xlsm file, while the save dialog
		/// offers .xlsx only and asks before overwriting.
		/// </summary>
		static OpenXMLWrapper()
		{
			#region OpenFileDialog
			openFileDialog1 = new OpenFileDialog();
			openFileDialog1.FileName = "filename";
			openFileDialog1.Title = "Open file";
			openFileDialog1.Filter = "Excel OpenXML (*.xlsx; *.xlsm)|*.xlsx;*.xlsm";
			openFileDialog1.DefaultExt = "xlsx";
			openFileDialog1.CheckFileExists = true;
			openFileDialog1.AddExtension = true;
			openFileDialog1.Multiselect = false;
			#endregion OpenFileDialog
			#region SaveFileDialog
			saveFileDialog1 = new SaveFileDialog();
			saveFileDialog1.FileName = "filename";
			saveFileDialog1.Title = "Save file";
			saveFileDialog1.Filter = "Excel OpenXML (*.xlsx)|*.xlsx";
			saveFileDialog1.OverwritePrompt = true;
			saveFileDialog1.CheckPathExists = true;
			saveFileDialog1.CheckFileExists = false;
			saveFileDialog1.DefaultExt = "xlsx";
			#endregion SaveFileDialog
		}

		public static DialogResult ShowOpenDialog()
		{
			return openFileDialog1.ShowDialog();
		}
		public static DialogResult ShowSaveDialog()
		{
			return ShowSaveDialog("CutLogExport");
		}
		/// <summary>
		/// The suggested name is set before the dialog is shown, and the parameterless overload
		/// suggests "CutLogExport"; after OK, SaveFileName holds the chosen path.
		/// </summary>
		public static DialogResult ShowSaveDialog(string fileName)
		{
			saveFileDialog1.FileName = fileName;
			return saveFileDialog1.ShowDialog();
		}

		/// <summary>
		/// Only the empty dictionaries are created here; the document and workbook properties stay
		/// null, and Dispose allows for that.
		/// </summary>
		protected OpenXMLWrapper()
		{
			WorkSheetParts = new Dictionary<int, WorksheetPart>();
			Sheets = new Dictionary<int, Sheet>();
			SheetDatas = new Dictionary<int, SheetData>();
		}

		/// <summary>
		/// FileMode.Open takes the open dialog's name and every other mode takes the save dialog's,
		/// so the matching dialog should have been shown or its placeholder name is used.
		/// </summary>
		public OpenXMLWrapper(FileMode fileMode)
			: this((fileMode == FileMode.Open) ? openFileDialog1.FileName : saveFileDialog1.FileName, fileMode)
		{

		}

		/// <summary>
		/// Create and CreateNew build a new package with an empty workbook and the fixed
		/// stylesheet, Open is read-only, and OpenOrCreate opens an existing file for editing
		/// without creating one; any other mode throws. Opened files get no new stylesheet, so
		/// style indexes refer to the styles the file already has.
		/// </summary>
		public OpenXMLWrapper(string filename, FileMode fileMode)
			: this()
		{
			if (fileMode == FileMode.Create || fileMode == FileMode.CreateNew)
			{
				_SpreadsheetDocument = SpreadsheetDocument.Create(filename, SpreadsheetDocumentType.Workbook);
				_WorkbookPart = _SpreadsheetDocument.AddWorkbookPart();
				_WorkbookPart.Workbook = new Workbook();
				WorkbookStylesPart stylesPart = _WorkbookPart.AddNewPart<WorkbookStylesPart>();
				stylesPart.Stylesheet = GenerateStylesheet();
				stylesPart.Stylesheet.Save();
			}
			else if (fileMode == FileMode.Open)
			{
				_SpreadsheetDocument = SpreadsheetDocument.Open(filename, false);
				_WorkbookPart = _SpreadsheetDocument.WorkbookPart;
			}
			else if (fileMode == FileMode.OpenOrCreate)
			{
				_SpreadsheetDocument = SpreadsheetDocument.Open(filename, true);
				_WorkbookPart = _SpreadsheetDocument.WorkbookPart;
			}
			else
			{
				throw new NotImplementedException("Error XML creating for mode:" + fileMode.ToString());
			}
		}

		/// <summary>
		/// The package is written to filename, but this instance keeps working on the document it
		/// already holds, not on the new file.
		/// </summary>
		public void SaveAs(string filename)
		{
			_SpreadsheetDocument.SaveAs(filename);
		}

		/// <summary>
		/// The PDF is written next to the workbook with only the extension changed, so
		/// "report.xlsx" becomes "report.pdf". An empty path returns false, an open failure is
		/// rethrown, and an export failure returns false.
		/// </summary>
		public bool ConvertXLSXkToPdf(string workbookPath)
		{
			if (string.IsNullOrEmpty(workbookPath))
			{
				return false;
			}
			var target = Path.ChangeExtension(workbookPath, "pdf");
			// This creates the COM class with this CLSID and casts it to Excel.Application. Screen
			// updating and alerts are switched off so the export runs without prompts.
			Type officeType = Marshal.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046"));
			object excelApplication = Activator.CreateInstance(officeType);
			var m_objExcel = (Excel.Application)excelApplication;
			m_objExcel.ScreenUpdating = false;
			m_objExcel.DisplayAlerts = false;
			Excel.Workbook m_objWorkBook;
			try
			{
				m_objWorkBook = m_objExcel.Workbooks.Open(workbookPath, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
			}
			catch
			{
				// A workbook that cannot be opened still quits the hidden instance; the error is
				// passed on.
				m_objExcel.Quit();
				throw;
			}
			// If Open returns null instead of throwing, the instance is quit and the method
			// reports failure.
			if (m_objWorkBook == null)
			{
				m_objExcel.Quit();
				m_objExcel = null;
				m_objWorkBook = null;
				return false;
			}
			bool result = true;

			try
			{
				m_objWorkBook.ExportAsFixedFormat(Excel.XlFixedFormatType.xlTypePDF, target, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
			}
			catch
			{
				result = false;
			}
			finally
			{
				// Close and Quit run whether the export succeeded or not, so the automation
				// instance is asked to quit on every path after a successful open.
				m_objWorkBook.Close(Type.Missing, Type.Missing, Type.Missing);
				m_objExcel.Quit();
				m_objExcel = null;
				m_objWorkBook = null;
			}
			return result;
		}

		/// <summary>
		/// A new worksheet part gets the optional columns and then a SheetData, and all three are
		/// recorded under sheetID. The returned Sheet is only built and stored in Sheets; placing
		/// it in the workbook is left to the caller.
		/// </summary>
		public Sheet AddSheet(int sheetID, string name, Columns columns = null)
		{
			WorksheetPart worksheetPart =
				_WorkbookPart.AddNewPart<WorksheetPart>();
			worksheetPart.Worksheet = new Worksheet();
			// Columns are appended before SheetData because the worksheet schema orders cols ahead
			// of sheetData.
			worksheetPart.Worksheet.AppendChild(columns);
			
			Sheet sheet = new Sheet()
			{
				Id = _WorkbookPart.GetIdOfPart(worksheetPart),
				SheetId = (uint)sheetID,
				Name = name
			};
			// Dictionary.Add throws on a repeated sheetID, so each id can be used once per
			// instance.
			SheetDatas.Add(sheetID, worksheetPart.Worksheet.AppendChild(new SheetData()));
			WorkSheetParts.Add(sheetID, worksheetPart);
			Sheets.Add(sheetID, sheet);
			return sheet;
		}
		/// <summary>
		/// StyleIndex takes the enum's numeric value as a position in the stylesheet's CellFormats
		/// list, so CutLogStyleIndex values must match that order.
		/// </summary>
		private Cell constructCell(string value, CellValues dataType, string cellref, CutLogStyleIndex style = CutLogStyleIndex.Default, CellFormula cellFormula = null)
		{
			Cell cell = new Cell();
			cell.CellValue = new CellValue(value);
			cell.DataType = new EnumValue<CellValues>(dataType);
			cell.StyleIndex = (uint)style;
			cell.CellReference = cellref;
			cell.CellFormula = cellFormula;
			return cell;
		}
		/// <summary>
		/// A decimal or double of Number type is formatted with invariant culture, so 3.5 is
		/// written as "3.5" even under a comma-decimal culture. Every other value, including int
		/// and float, uses ToString(), and null becomes an empty string.
		/// </summary>
		public Cell ConstructCell(object value, CellValues dataType, string cellref, CutLogStyleIndex style = CutLogStyleIndex.Default)
		{
			if (value is decimal || value is double)
			{
				if (dataType == CellValues.Number)
				{
					return constructCell(Convert.ToString(value, CultureInfo.InvariantCulture), dataType, cellref, style);
				}
			}
			return constructCell(value?.ToString() ?? string.Empty, dataType, cellref, style);
		}
		/// <summary>
		/// This writes a numeric value with the BodyNumber style, so a decimal or double gets the
		/// invariant formatting described above.
		/// </summary>
		public Cell ConstructCellBodyNumber(object value, string cellRef)
		{
			return ConstructCell(value, DocumentFormat.OpenXml.Spreadsheet.CellValues.Number, cellRef, CutLogStyleIndex.BodyNumber);
		}
		/// <summary>
		/// The cell carries only the formula and its style, with no CellValue, so no cached result
		/// is stored.
		/// </summary>
		public Cell ConstructCellFormulaNumber(string formulaText, string cellref, CutLogStyleIndex style = CutLogStyleIndex.Default)
		{
			CellFormula formula = new CellFormula(formulaText);
			Cell cell = new Cell();
			cell.DataType = DocumentFormat.OpenXml.Spreadsheet.CellValues.Number;
			cell.StyleIndex = (uint)style;
			cell.CellReference = cellref;
			cell.CellFormula = formula;
			return cell;
		}
		/// <summary>
		/// The cell has no reference, value or style, and its placement is left to wherever the
		/// caller appends it.
		/// </summary>
		public Cell ConstructEmptyCell()
		{
			return new Cell();
		}

		// Generate style of the worksheet
		public static Stylesheet GenerateStylesheet()
		{
			// Each element's position in Fonts, Fills, Borders and CellFormats is its id. FontId,
			// FillId and BorderId refer to those positions, and cell StyleIndex values refer to
			// CellFormats positions, so inserting or reordering an entry shifts every later id.
			Stylesheet ss = new Stylesheet(
				new Fonts(
					new Font(                                                               // Index 0 - The default font.
						new FontSize() { Val = 10 }
						),
					new Font(                                                               // Index 1 - The bold font.
						new FontSize() { Val = 10 },
						new Bold(),
						new Color() { Rgb = "FFFFFF" }
						),
					new Font(                                                               // Index 2 - The bold font without colour.
						new FontSize() { Val = 10 },
						new Bold()
						)
					),
				new Fills(
					new Fill(                                                           // Index 0 - The default fill.
						new PatternFill() { PatternType = PatternValues.None }),
					new Fill(                                                           // Index 1 - The default fill of gray 125 (required)
						new PatternFill() { PatternType = PatternValues.Gray125 }),
					new Fill(                                                           // Index 2 - The header fill
						new PatternFill(new ForegroundColor { Rgb = "66666666" })
						{
							PatternType = PatternValues.Solid
						}),
					new Fill(                                                           // Index 3 - The first data row fill
						new PatternFill(new ForegroundColor { Rgb = "99999966" })
						{
							PatternType = PatternValues.Solid
						}),
					new Fill(                                                           //Index 4 - Hide fill
					 new PatternFill(new ForegroundColor { Rgb = "FFFFE066" })
					 {
						 PatternType = PatternValues.Solid
					 })
				),
				new Borders(
					new Border(                                                         // index 0 default
						),
					new Border(                                                         // index 1 black border
						new LeftBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Thin },
					new RightBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Thin },
					new TopBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Thin },
					new BottomBorder(new Color() { Auto = true }) { Style = BorderStyleValues.Thin },
					new DiagonalBorder())
				),
				new CellFormats(
					new CellFormat(),                                                   // default
					new CellFormat                                                      // body
					{
						FontId = 0,
						FillId = 0,
						BorderId = 1,
						ApplyBorder = true
					},
					new CellFormat                                                      //body percentage
					{
						FontId = 0,
						FillId = 0,
						BorderId = 1,
						ApplyBorder = true,
						ApplyNumberFormat=true,
						Alignment = new Alignment() { Horizontal = HorizontalAlignmentValues.Right }
					},
					new CellFormat(                                                     // Index 3 - header
						new Alignment() { Horizontal = HorizontalAlignmentValues.Center,
						WrapText=true,
						Vertical=VerticalAlignmentValues.Center
						})
					{
						FontId = 1,
						FillId = 2,
						BorderId = 1,
						ApplyFill = true
					},
					new CellFormat                                                      // Index 4
					{
						FontId = 1,
						FillId = 3,
						BorderId = 1,
						ApplyFill = true
					}
					, new CellFormat                                                    // Index 5
					{
						FontId = 1,
						FillId = 3,
						BorderId = 1,
						ApplyFill=true,
						ApplyNumberFormat=true
					},
					new CellFormat {FontId = 2}                                         // Index 6
					,
					new CellFormat(		//hide
						new Alignment() { Horizontal = HorizontalAlignmentValues.Right }
						) 
					{ FontId = 0, FillId=4, BorderId=1, ApplyBorder=true, ApplyNumberFormat=true}
					,
					new CellFormat(		//Integer
						new Alignment() { Horizontal = HorizontalAlignmentValues.Right }
						)
					{ FontId = 0, FillId = 0, ApplyFill=true, ApplyBorder=true, BorderId=1, NumberFormatId=10, ApplyNumberFormat=true}
					,
					new CellFormat(		//Integer
						new Alignment() { Horizontal = HorizontalAlignmentValues.Right }
						)
					{ FontId = 1, FillId = 3, ApplyFill=true, BorderId = 1, ApplyBorder = true, NumberFormatId=10, ApplyNumberFormat=true}

					)
				);
			return ss;
		}

		/// <summary>
		/// This returns the existing cell at columnName plus rowIndex or creates one, creating the
		/// row first if needed. For example, "C" and 5 look up "C5".
		/// </summary>
		public Cell InsertCellInWorksheet(string columnName, uint rowIndex, WorksheetPart worksheetPart)
		{
			Worksheet worksheet = worksheetPart.Worksheet;
			SheetData sheetData = worksheet.GetFirstChild<SheetData>();
			string cellReference = columnName + rowIndex;

			// If the worksheet does not contain a row with the specified row index, insert one.
			Row row;
			// A new row is appended after all existing rows, so rows stay ascending only if
			// callers create them in that order.
			if (sheetData.Elements<Row>().Where(r => r.RowIndex != null && r.RowIndex == rowIndex).Count() != 0)
			{
				row = sheetData.Elements<Row>().Where(r => r.RowIndex != null && r.RowIndex == rowIndex).First();
			}
			else
			{
				row = new Row() { RowIndex = rowIndex };
				sheetData.Append(row);
			}

			// If there is not a cell with the specified column name, insert one.  
			if (row.Elements<Cell>().Where(c => c.CellReference.Value == columnName + rowIndex).Count() > 0)
			{
				// When a cell exists, it is returned unchanged and nothing is saved.
				return row.Elements<Cell>().Where(c => c.CellReference.Value == cellReference).First();
			}
			else
			{
				// Cells must be in sequential order according to CellReference. Determine where to insert the new cell.
				Cell refCell = null;
				foreach (Cell cell in row.Elements<Cell>())
				{
					// The loop finds the first cell that sorts after the new reference. In row 5,
					// inserting "C5" before "B5", "AA5" stops at "AA5" because it is longer, and
					// "D5" stops because it compares greater.
					if (cell.CellReference.Value.Length >= cellReference.Length)
                    {
						// In one row a longer reference has more column letters, so it comes
						// later; references of the same length are compared case-insensitively.
						if (cell.CellReference.Value.Length > cellReference.Length || string.Compare(cell.CellReference.Value, cellReference, true) > 0)
                        {
							refCell = cell;
							break;
                        }
                    }
				}

				Cell newCell = new Cell() { CellReference = cellReference };
				// When no later cell is found, refCell stays null and the new cell goes at the end
				// of the row.
				row.InsertBefore(newCell, refCell);

				// The worksheet part is saved on every insertion.
				worksheet.Save();
				return newCell;
			}
		}
		
		/// <summary>
		/// The cell's raw text is converted to T by type. A null CellValue gives default(T), for
		/// example 0 for int or null for string. Shared strings are read from the given document
		/// rather than from this instance.
		/// </summary>
		public T GetCellValue<T>(SpreadsheetDocument document, Cell cell)
		{
			if (cell.CellValue == null)
				return default(T);
			SharedStringTablePart stringTablePart = document.WorkbookPart.SharedStringTablePart;
			string value = cell.CellValue.InnerXml;
			if(cell.DataType!=null && cell.DataType.Value == CellValues.SharedString)
			{
				// The raw text is an index into the shared string table, so "3" reads the fourth
				// entry's text.
				return (T)Convert.ChangeType(stringTablePart.SharedStringTable.ChildElements[Int32.Parse(value)].InnerText,typeof(T));
			}
			else if(cell.DataType != null && cell.DataType.Value == CellValues.Number || cell.DataType==null && typeof(T)==typeof(decimal))
			{
				// Because && binds tighter than ||, this branch covers cells typed as Number, or
				// untyped cells when T is decimal. NumberStyles.Float accepts a point and an
				// exponent, so "1.5E3" gives 1500, but thousands separators are rejected.
				return (T)Convert.ChangeType(decimal.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture), typeof(T));
			}
			else
			{
				// Any other type is converted from the raw text with invariant culture, the form
				// the file holds.
				return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
			}
		}
		/// <summary>
		/// The disposed flag makes repeated calls do nothing, and the package is closed only when
		/// called from Dispose.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					_SpreadsheetDocument?.Close();
					_SpreadsheetDocument?.Dispose();
				}
				disposed = true;
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The bitmap is converted to bytes by ImageConverter and passed to the byte-array
		/// overload.
		/// </summary>
		public void InsertImage(int sheetId, Bitmap image, int colNumber, int rowNumber)
		{
			ImageConverter c = new ImageConverter();
			InsertImage(sheetId, (byte[])c.ConvertTo(image, typeof(byte[])), colNumber, rowNumber);
		}
		/// <summary>
		/// The sheet must have been added through AddSheet. The drawings part, the worksheet's
		/// Drawing reference and the WorksheetDrawing are each created only once, and each call
		/// adds one anchored picture.
		/// </summary>
		public void InsertImage(int sheetId, byte[] imageData, int colNumber, int rowNumber)
		{
			DrawingsPart drawingsPart = WorkSheetParts[sheetId].DrawingsPart;
			if (drawingsPart == null)
			{
				drawingsPart = WorkSheetParts[sheetId].AddNewPart<DrawingsPart>();
			}

			if (!WorkSheetParts[sheetId].Worksheet.ChildElements.OfType<DocumentFormat.OpenXml.Spreadsheet.Drawing>().Any())
			{
				WorkSheetParts[sheetId].Worksheet.Append(new OpenXmlElement[] { new DocumentFormat.OpenXml.Spreadsheet.Drawing() { Id = WorkSheetParts[sheetId].GetIdOfPart(drawingsPart) } });
			}
			if (drawingsPart.WorksheetDrawing == null)
			{
				drawingsPart.WorksheetDrawing = new Dspr.WorksheetDrawing();
			}

			Dspr.WorksheetDrawing worksheetDrawing = drawingsPart.WorksheetDrawing;
			// The image part is declared as JPEG whatever format the bytes hold.
			ImagePart imagePart = drawingsPart.AddImagePart(ImagePartType.Jpeg);
			MemoryStream ms = new MemoryStream(imageData);
			imagePart.FeedData(ms);
			// FeedData leaves the stream at its end; the bitmap is read from the start.
			ms.Position = 0;
			Bitmap img = new Bitmap(ms);
			ms.Close();
			// The size is converted from pixels to EMUs at 914400 per inch divided by the DPI. At
			// 96 DPI the factor is 9525, so 200 pixels gives 1905000. The cast truncates the
			// per-pixel factor before the multiplication.
			long cx = img.Width * (long)(914400f / img.HorizontalResolution);
			long cy = img.Height * (long)(914400f / img.VerticalResolution);
			img.Dispose();
			uint iden;
			// The picture id is one more than the highest id already in the drawing, or 1 for the
			// first picture, so ids stay unique within the sheet.
			if (worksheetDrawing.Descendants<Dspr.NonVisualDrawingProperties>().Count() <= 0)
			{
				iden = 1;
			}
			else
			{
				iden = worksheetDrawing.Descendants<Dspr.NonVisualDrawingProperties>().Max(p => p.Id.Value) + 1;
			}
			// The markers are zero-based, so the 1-based colNumber 1 and rowNumber 1 anchor the
			// picture's top-left corner at A1.
			Dspr.OneCellAnchor oneCellAnchor = new Dspr.OneCellAnchor(
					new Dspr.FromMarker
					{
						ColumnId = new Dspr.ColumnId((colNumber-1).ToString()),
						RowId = new Dspr.RowId((rowNumber-1).ToString()),
						ColumnOffset = new Dspr.ColumnOffset("0"),
						RowOffset = new Dspr.RowOffset("0")
					},
					new Dspr.Extent()
					{
						Cx = cx,
						Cy = cy
					},
					new Dspr.Picture(
						new Dspr.NonVisualPictureProperties(
							new Dspr.NonVisualDrawingProperties()
							{
								Id = iden,
								Name = "Picture " + iden,
								Description = "Pattern"
							},
							new Dspr.NonVisualPictureDrawingProperties(
								new DocumentFormat.OpenXml.Drawing.PictureLocks()
								{
									NoChangeAspect = true
								})
						),
						new Dspr.BlipFill(
							new DocumentFormat.OpenXml.Drawing.Blip()
							{
								Embed = drawingsPart.GetIdOfPart(imagePart),
								CompressionState = DocumentFormat.OpenXml.Drawing.BlipCompressionValues.Print
							},
							new DocumentFormat.OpenXml.Drawing.Stretch(
								new DocumentFormat.OpenXml.Drawing.FillRectangle())
						),
						new Dspr.ShapeProperties(
							new DocumentFormat.OpenXml.Drawing.Transform2D(
								new DocumentFormat.OpenXml.Drawing.Offset()
								{
									X = 0,
									Y = 0
								},
								new DocumentFormat.OpenXml.Drawing.Extents()
								{
									Cx = cx,
									Cy = cy
								}),
							new DocumentFormat.OpenXml.Drawing.PresetGeometry()
							{
								Preset = DocumentFormat.OpenXml.Drawing.ShapeTypeValues.Rectangle
							})
					),
					new Dspr.ClientData()
				);
			worksheetDrawing.Append(new OpenXmlElement[] { oneCellAnchor });
			worksheetDrawing.Save();

		}
		/// <summary>
		/// This is a bijective base-26 conversion. For 28, the first step gives modulo 1 ("B") and
		/// dividend 1, and the next gives "A", so the result is "AB". Zero or a negative number
		/// gives an empty string.
		/// </summary>
		public string GetExcelColumnName(int columnNumber)
		{

			int dividend = columnNumber;
			string columnName = String.Empty;
			int modulo;

			while (dividend > 0)
			{
				modulo = (dividend - 1) % 26;
				columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
				dividend = (dividend - modulo) / 26;
			}

			return columnName;
		}
		/// <summary>
		/// Row 3 with column 28 gives "AB3", and ExcelAddressFixed gives "$AB$3".
		/// </summary>
		public string ExcelAddress(int row, int col)
		{
			return ExcelColumnLetter(col) + row.ToString();
		}

		public string ExcelAddressFixed(int row, int col)
		{
			return String.Format("${0}${1}", ExcelColumnLetter(col), row.ToString());
		}

		/// <summary>
		/// This produces at most two letters: 1 gives "A" because the blank first letter is
		/// trimmed, 27 gives "AA", and 702 gives "ZZ".
		/// </summary>
		private string ExcelColumnLetter(int intCol1)
		{
			int intCol = intCol1 - 1;
			int intFirstLetter = (((intCol) / 26)) + 64;
			int intSecondLetter = ((intCol) % 26) + 65;

			return ((intFirstLetter > 64 ? (char)intFirstLetter : ' ') + "" + ((char)intSecondLetter)).Trim();
		}
		/// <summary>
		/// The result is returned as (column, row). All digits form the row, and leading letters
		/// form the column until the first character below 'A'. "b12" gives (2, 12), and a
		/// reference without digits gets row 0.
		/// </summary>
		public static (int,int) ExcelGetRowAndColumn(string reference)
		{
			int columnNumber = 0;
			int rowNumber = 0;
			int.TryParse(Regex.Replace(reference.ToUpper(), "[\\D]", string.Empty), out rowNumber);

			reference = reference.ToUpper();
			for (int i = 0; i < reference.Length; i++)
			{
				if (reference[i] < 'A')
					break;

				columnNumber = (columnNumber * 26) + (reference[i] - 'A' + 1);
			}
			return (columnNumber,rowNumber);
		}
	}
}
