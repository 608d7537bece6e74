/*
 * Leaves lengths unchanged: RoundLength returns its argument as given.
 */
namespace Fenrobex.CutLog.Optimization
{
    public  class LengthRounding_Base : ILengthRounding
    {
        public double RoundLength(double length)
        {
            return length;
        }
    }
}
