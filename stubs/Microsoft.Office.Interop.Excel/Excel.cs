// Stand-in for Microsoft Excel's interop assembly (Excel is a host program, not rebuilt here).
// Only the members that OpenXMLWrapper.ConvertXLSXkToPdf calls; Excel itself implements them
// through COM on Windows, so nothing here implements them.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlFixedFormatType
    {
        xlTypePDF = 0
    }

    public interface Application
    {
        bool ScreenUpdating { get; set; }
        bool DisplayAlerts { get; set; }
        Workbooks Workbooks { get; }
        void Quit();
    }

    public interface Workbooks
    {
        Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter, object AddToMru, object Local, object CorruptLoad);
    }

    public interface Workbook
    {
        void ExportAsFixedFormat(XlFixedFormatType Type, object Filename, object Quality, object IncludeDocProperties, object IgnorePrintAreas, object From, object To, object OpenAfterPublish, object FixedFormatExtClassPtr);
        void Close(object SaveChanges, object Filename, object RouteWorkbook);
    }
}
