/*
 * Double extension methods that convert angles between degrees and radians; for example, 90
 * degrees becomes pi/2.
 */
namespace DRALAVIK.Support.L3D
{
    internal static class NumericExtensions
    {
        public static double DegreeToRadian(this double angle)
        {
            return System.Math.PI * angle / 180.0;
        }

        public static double RadianToDegree(this double angle)
        {
            return angle / System.Math.PI * 180.0;
        }
    }
}
