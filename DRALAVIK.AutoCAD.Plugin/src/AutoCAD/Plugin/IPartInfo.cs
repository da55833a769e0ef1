/*
 * Exposes read-only part data: a part number, a nullable index, nullable dimensions, a
 * UseExtension flag and TwoD text.
 */
namespace DRALAVIK.AutoCAD.Plugin;

public interface IPartInfo
{
    string PartNo { get; }
    short? Index { get; }
    double? E { get; }
    double? B { get; }
    double? L { get; }
    double? S { get; }
    double? Z { get; }
    double? Width { get; }
    double? BlockPos { get; }
    bool? UseExtension { get; }
    string TwoD { get; }
}
