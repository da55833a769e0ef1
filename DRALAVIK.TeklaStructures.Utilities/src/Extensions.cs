/*
 * Truncates the magnitude to a whole number; -12.7 becomes 12.
 */
namespace DRALAVIK.TeklaStructures.Utilities
{
    internal static class Extensions
    {
        internal static double ToProfile(this double d)
        {
            return System.Math.Floor(System.Math.Abs(d));
        }

    }
}
