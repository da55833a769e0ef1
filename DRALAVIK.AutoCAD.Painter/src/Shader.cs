using Autodesk.AutoCAD.BoundaryRepresentation;
using System.Collections.Generic;
using Color = Autodesk.AutoCAD.Colors.Color;
using Dravarix.Habitus.Geometry;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace DRALAVIK.AutoCAD.Painter {
  /// <summary>
  /// Represents the information needed to store basic color information
  /// </summary>
  /// <remarks>
  /// This class is similar to ExIfaceColorSkeleton from Habitus 
  /// </remarks>
  public class Shader {
    /// <summary>
    /// the AutoCAD color data
    /// </summary>
    public Color AcadColorIndex { get; set; }
    
    /// <summary>
    /// the BIW color data
    /// </summary>
    public ColorRGB BiwColor { get; set; }

    /// <summary>
    /// the first reference to the Handle of <see cref="Face"/>
    /// </summary>
    public int FirstReference { get; set; }

    /// <summary>
    /// Defaults to the dictionary colour "byland", opaque white BIW colour, and -1 meaning no face
    /// referenced yet.
    /// </summary>
    public Shader() {
      AcadColorIndex = Color.FromDictionaryName("byland");
      BiwColor = new ColorRGB(new byte[] { 255, 255, 255, 255 });
      FirstReference = -1;
    }

    /// <summary>
    /// matIdx is not used. The reference is reset to -1 instead of copied, so only the colours
    /// carry over.
    /// </summary>
    public Shader(Shader myColour, int matIdx) {
      this.AcadColorIndex = myColour.AcadColorIndex;
      this.BiwColor = myColour.BiwColor;
      this.FirstReference = -1;
    }
  }

  /// <summary>
  /// Represents a data class containing the information of <see cref="Geometry"/> and the <see cref="Autodesk.AutoCAD.Colors.Color"/> that will encase it
  /// </summary>
  /// <remarks>
  /// This class is similar to ExIfaceColorSkeleton from Habitus 
  /// </remarks>
  public class Shaders {

    /// <summary>
    /// the array byte of BIW color data
    /// </summary>
    public byte[,] Colours;

    /// <summary>
    /// the Autodesk.AutoCAD.Colors.Color to refernce the <see cref="Faces"/> to
    /// </summary>
    public IEnumerable<Color> Indexes;

    /// <summary>
    /// the first reference to the Handle of <see cref="Face"/>, relative to the amount of points
    /// </summary>
    public IEnumerable<int> FirstReferences;
  }
}
