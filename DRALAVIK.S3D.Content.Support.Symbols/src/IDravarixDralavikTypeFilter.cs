/*
 * Declares one read-only string property that implementing types expose as their type filter.
 */
using Dravarix.Core.Types;

namespace DRALAVIK.S3D.Content.Support.Symbols
{
    public interface IDravarixDralavikTypeFilter
    {
        string DravarixDralavikTypeFilter { get; }
    }
}
