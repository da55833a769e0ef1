/*
 * Extension methods converting between millimetres and metres as doubles.
 */
namespace DRALAVIK.S3D.Plugin
{
    internal static class DistanceConversions
    {
        /// <summary>
        /// The cast selects the double overload instead of recursing into itself.
        /// </summary>
        internal static double mm2m(this int mm) => mm2m((double)mm);

        internal static double m2mm(this double m) => m * 1000;
        internal static double mm2m(this double mm) => mm * 0.001;
    }
}
