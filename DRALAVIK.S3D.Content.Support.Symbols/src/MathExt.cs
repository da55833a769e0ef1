/*
 * Generic minimum and maximum of a params list via LINQ. An empty list throws for non-nullable
 * value types such as double.
 */
using System.Linq;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
    static class MathExt
    {
        public static T MinValue<T>(params T[] values)
        {
            return values.Min();
        }

        public static T MaxValue<T>(params T[] values)
        {
            return values.Max();
        }
    }
}
