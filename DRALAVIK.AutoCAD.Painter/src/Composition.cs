using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using static System.FormattableString;
using DRALAVIK.Painter;
using Dravarix.Habitus.Model.Primitives;

namespace DRALAVIK.AutoCAD.Painter {
  /// <summary>
  /// Immutable record of the highlighted and normal object ids of one body and its bounding box.
  /// </summary>
  public class Composition{

    #region Properties
    /// <summary>
    /// Gets the object identifier for the highlighted property.
    /// </summary>
    public ObjectId IdHighlighted { get; }

    /// <summary>
    /// Gets the object identifier for the normal property.
    /// </summary>
    public ObjectId IdNormal { get; }

    /// <summary>
    /// Gets the <see cref="Extents3d" /> class for the bounding box of the body.
    /// </summary>
    public Extents3d BoundingBox { get; }
    #endregion

    #region Constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="Composition" /> class.
    /// </summary>
    /// <param name="idHighlighted">The identifier highlighted.</param>
    /// <param name="idNormal">The identifier normal.</param>
    /// <param name="boundingBox">The bounding box.</param>
    public Composition(ObjectId idHighlighted, ObjectId idNormal, Extents3d boundingBox) {
      IdHighlighted = idHighlighted;
      IdNormal = idNormal;
      BoundingBox = boundingBox;
    }
    #endregion
  }
}
