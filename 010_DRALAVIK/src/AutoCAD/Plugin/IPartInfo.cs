namespace DRALAVIK.AutoCAD.Plugin;

public interface IPartInfo
{
    string PartNo { get; }
    /// <summary>
    /// Nullable members leave a value unset instead of defaulting to zero.
    /// </summary>
    short? Index { get; }
    double? Elevation { get; }
    double? BaseOffset { get; }
    double? Length { get; }
    double? Spacing { get; }
    double? ZOffset { get; }
    double? Width { get; }
    double? BlockPos { get; }
    bool? UseExtension { get; }
    string TwoD { get; }
}
