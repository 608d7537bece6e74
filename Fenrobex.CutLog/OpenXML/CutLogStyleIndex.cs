namespace Fenrobex.CutLog.OpenXML
{
    /// <summary>
    /// Each value is the index of a CellFormat in OpenXMLWrapper.GenerateStylesheet.
    /// </summary>
    public enum CutLogStyleIndex
    {
        Default = 0,
        BodyNumber = 1,
    }
}
