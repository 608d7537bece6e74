namespace Fenrobex.CutLog.Optimization.UPS
{
    /// <summary>
    /// Where a board is cut from the log.
    /// </summary>
    public enum BoardType
    {
        Center,
    }
}
