namespace DRALAVIK.BricsCAD.Plugin
{
    /// <summary>
    /// provides the part information about a support
    /// </summary>
    public interface IPartInfo
    {
        string PartNo { get; }
        /// <summary>
        /// All dimensions and flags are nullable, so a caller must allow for a value that is not
        /// set.
        /// </summary>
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
}
