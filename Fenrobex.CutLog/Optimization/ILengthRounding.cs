namespace Fenrobex.CutLog.Optimization
{
    /// <summary>
    /// Rounds a board or log length.
    /// </summary>
    public interface ILengthRounding
    {
        double RoundLength(double length);
    }
}
