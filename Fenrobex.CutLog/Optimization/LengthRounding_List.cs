/*
 * Rounds a length down to the largest allowed value from a fixed list that does not exceed it,
 * returning 0 when every value exceeds it.
 */
using System.Collections.Generic;
using System.Linq;

namespace Fenrobex.CutLog.Optimization
{
    public class LengthRounding_List : ILengthRounding
    {
        double[] roundingList;

        //"Base our rounding list P/H/K/S"
        public LengthRounding_List(double[] roundingSet)
        {
            // Sorting descending lets RoundLength return the first value that fits.
            roundingList = roundingSet.OrderByDescending(a => a).ToArray();
        }

        public LengthRounding_List(List<double> roundingSet)
        {
            roundingList = roundingSet.OrderByDescending(a => a).ToArray();
        }

        /// <summary>
        /// Runs rounding on length
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public double RoundLength(double length)
        {
            // With {3.0, 4.5, 6.0}, length 5.2 returns 4.5, while 2.0 matches nothing and returns
            // 0.
            for (int i = 0; i < roundingList.Length; i++)
            {
                if (roundingList[i] <= length)
                {
                    return roundingList[i];
                }
            }
            return 0;
        }
    }
}
