/*
 * Extends ISettings with an eInvalid exception suppression flag and a layer support string.
 */
using DRALAVIK.Painter;
namespace DRALAVIK.AutoCAD.Painter;
public interface ISettings3D : ISettings {
  bool SuppressEInvalidExceptions { get; }
  string LayerSupport { get; }
}
