using DRALAVIK.Painter;

namespace DRALAVIK.BricsCAD.Painter
{
  /// <summary>
  /// Read through Settings3D.Instance, which throws until Settings3D.Init has been called.
  /// </summary>
  public interface ISettings3D : ISettings
  {
    /// <summary>
    /// Should we suppress eInvalidinput exceptions? Default = true.
    /// Suppression has effect only when debugging (DEBUG conditional symbol) and breaks on all exceptions
    /// </summary>
    bool SuppressEInvalidExceptions { get; }

    /// <summary>
    /// If specified, constructed graphic objects will get added to the specified layer
    /// </summary>
    string LayerSupport { get; }
  }
}
