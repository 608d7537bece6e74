/*
 * Shows each library in turn: it solves a linear programme with the simplex classes, rounds one
 * length three ways, writes both results to a new workbook, then reads a translated text and
 * checks the licence key. The workbook uses the simplex result, so solving must come first.
 */
using System;
using System.IO;
using DocumentFormat.OpenXml.Spreadsheet;
using Fenrobex.CutLog.Localization;
using Fenrobex.CutLog.OpenXML;
using Fenrobex.CutLog.Optimization;
using Fenrobex.CutLog.Simplex;
using Fenrobex.HASP;

namespace CutLogExample
{
    /// <summary>
    /// One short part for each library: Fenrobex.CutLog, Fenrobex.CutLog.Localization, Fenrobex.HASP.
    /// </summary>
    class Program
    {
        static void Main()
        {
            // Fenrobex.CutLog: max 3x + 5y with x <= 4, 2y <= 12, 3x + 2y <= 18, objective row last
            var grid = new SimplexGrid();
            // Columns are x, y, three slacks and the right-hand side. The last row, flagged true,
            // is the objective with -3 and -5, as a maximising tableau needs.
            grid.AddSimplexGridRow(new SimplexGridRow(new double[] { 1, 0, 1, 0, 0, 4 }, false));
            grid.AddSimplexGridRow(new SimplexGridRow(new double[] { 0, 2, 0, 1, 0, 12 }, false));
            grid.AddSimplexGridRow(new SimplexGridRow(new double[] { 3, 2, 0, 0, 1, 18 }, false));
            grid.AddSimplexGridRow(new SimplexGridRow(new double[] { -3, -5, 0, 0, 0, 0 }, true));
            var simplex = new SimplexAlgorithm(grid);
            // Transform returns 1 after each pivot step and 0 once no pivot is left. Here it
            // pivots twice. The loop has no step cap.
            while (simplex.Transform(true) == 1)
            {
            }
            // This gives x = 2, y = 6, slacks 2, 0, 0 and z = 36, since 3*2 + 5*6 = 36.
            double[] result = grid.Result;
            Console.WriteLine("Simplex x, y, three slacks, z: " + grid.ResultToString());

            double length = 4.47;
            ILengthRounding[] roundings = { new LengthRounding_Base(), new LengthRounding_List(new[] { 3.0, 4.0, 4.5 }), new LengthRounding_Nearest(0.1) };
            foreach (ILengthRounding rounding in roundings)
            {
                Console.WriteLine($"{rounding.GetType().Name}: {length} m -> {rounding.RoundLength(length)} m");
            }

            string xlsx = Path.GetFullPath("CutLogExample.xlsx");
            using (var excel = new OpenXMLWrapper(xlsx, FileMode.Create))
            {
                excel._WorkbookPart.Workbook.AppendChild(new Sheets()).Append(excel.AddSheet(1, "Example"));
                SheetData data = excel.SheetDatas[1];
                data.Append(new Row(excel.ConstructCell("x", CellValues.String, "A1"), excel.ConstructCellBodyNumber(result[0], "B1")) { RowIndex = 1 });
                data.Append(new Row(excel.ConstructCell("y", CellValues.String, "A2"), excel.ConstructCellBodyNumber(result[1], "B2")) { RowIndex = 2 });
                // B3 is a formula, so the spreadsheet recomputes z from B1 and B2 and again gets
                // 36.
                data.Append(new Row(excel.ConstructCell("z", CellValues.String, "A3"), excel.ConstructCellFormulaNumber("3*B1+5*B2", "B3")) { RowIndex = 3 });
                for (int i = 0; i < roundings.Length; i++)
                {
                    // Rows 4 to 6 follow the three fixed rows, so RowIndex keeps rising in append
                    // order.
                    uint row = (uint)(4 + i);
                    data.Append(new Row(excel.ConstructCell(roundings[i].GetType().Name, CellValues.String, excel.ExcelAddress((int)row, 1)), excel.ConstructCellBodyNumber(roundings[i].RoundLength(length), excel.ExcelAddress((int)row, 2))) { RowIndex = row });
                }
            }
            Console.WriteLine("Written " + xlsx);

            // Fenrobex.CutLog.Localization: texts of CutLogTran.db beside the program
            StringTranslation.SetLanguage("en-GB");
            Console.WriteLine("Text 1 in en-GB: " + StringTranslation.GetString(1));

            // Fenrobex.HASP: the licence key
            var hasp = new HASPHelperClass("vendor code");
            // When the check fails, LastStatus is printed to say why.
            Console.WriteLine(hasp.CheckHLKey() ? "Licence key attached" : "No licence key attached: " + hasp.LastStatus);
        }
    }
}
