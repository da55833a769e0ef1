/*
 * Compares doubles within a fixed tolerance of 0.00001, exclusive at both ends, and IsZero applies
 * that test against zero.
 */
namespace DRALAVIK.S3D.Content.Support.Symbols.Geometry.Extensions;

public static class DoubleExtension
{
    public static bool IsZero(this double d) => d.cmpdbl(0);

    public static bool cmpdbl(this double leftvaule, double rightvalue)
    {
        return (rightvalue - 0.00001) < leftvaule &&
               leftvaule              < (rightvalue + 0.00001);
    }
}
