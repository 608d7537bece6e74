using System;

namespace Fenrobex.CutLog.Optimization
{
    /// <summary>
    /// Rounds a length down to a multiple of the base.
    /// </summary>
    public class LengthRounding_Nearest : ILengthRounding
    {
        double roundingBase;

        //"Base our roundings til every 0.1m"
        public LengthRounding_Nearest(double roundingBaseParm)
        {
            roundingBase = roundingBaseParm;
        }

        /// <summary>
        /// Runs rounding on length 
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public double RoundLength(double length)
        {
            // Uses decimal so that, e.g., 3.47 with base 0.1 gives 3.4 without binary remainder
            // error; a base of 0 throws.
            return (double)(Math.Round(((decimal)length - ((decimal)length % (decimal)roundingBase)), 3));
        }
    }
}
