/*
 * Extension methods scaling forces between newtons and kilonewtons by 1000.
 */
namespace DRALAVIK.S3D.Plugin
{
    internal static class ForceConversions
    {
        internal static double N2kN(this double N) => N * 0.001;
        internal static double kN2N(this double kN) => kN * 1000;
    }
}
