using System;

namespace DRALAVIK.MicroStation.AddIn.Extensions
{
    public static class DoubleExtension
    {
        /// <summary>
        /// Check if a double is zero within tolerance
        /// </summary>
        /// <param name="d">Number to check</param>
        /// <returns>True if zero within tolerance</returns>
        internal static bool IsZero(this double d)
        {
            // The bound is inclusive, so exactly 0.00001 or -0.00001 still counts as zero.
            const double TOLERANCE = 0.00001;
            return Math.Abs(d) <= TOLERANCE;
        }
    }
}
