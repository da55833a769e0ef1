/*
 * Extension helpers that apply the 2D settings in Settings2D.Instance to AutoCAD entities.
 * SetObjLayerColorLineType either assigns a layer, creating it through AddLayer when missing, or
 * sets color and line type directly via ToAcadColor and ToAcadLinetype. The layer path and
 * ToAcadLinetype each open their own ModelSpace and commit it before the new table entry is used.
 */
using Autodesk.AutoCAD.DatabaseServices;
using DRALAVIK.AutoCAD.Painter.Interface2D;

namespace DRALAVIK.AutoCAD.Painter;

internal static class Utilities {
  public static void Swap<T>(ref T lhs, ref T rhs) {
    T tmp = lhs;
    lhs = rhs;
    rhs = tmp;
  }

  /// <summary>
  /// Branches on UseLayer: with layers only the entity's layer changes; without, only its color and
  /// line type do.
  /// </summary>
  public static void SetObjLayerColorLineType(this Entity entity, Layers lineType) {
    // Setzen mit Layer
    if (Settings2D.Instance.UseLayer) {
      // An empty name leaves the entity on its current layer; that happens when the group's
      // UseActualLayer flag is set or for an unnamed value such as (Layers)2.
      string layerName = lineType switch {
                           Layers.PartLines    => Settings2D.Instance.PartUseActualLayer ? string.Empty : Settings2D.Instance.PartLayerName,
                           Layers.CenterLines  => Settings2D.Instance.CenterlineUseActualLayer ? string.Empty : Settings2D.Instance.CenterlineLayerName,
                           Layers.HelpLines    => Settings2D.Instance.HelplineUseActualLayer ? string.Empty : Settings2D.Instance.HelplineLayerName,
                           Layers.MarkPoints   => "Markpoints",
                           //Layers default
                           _ => string.Empty
                         };
      
      if (!string.IsNullOrEmpty(layerName)) {
        // Any exception from the assignment is taken to mean the layer is missing, so it is
        // created and the assignment repeated.
        try {
          entity.Layer = layerName;
        }
        catch {
          //erstellt das Layer
          using ModelSpace modelSpace = new();
          AddLayer(layerName, modelSpace); 
          // Commit runs before the retry so the new layer exists when it is assigned; a second
          // failure is not caught.
          modelSpace.Commit();

          entity.Layer = layerName;
        }
      }
    }
    
    //Setzen Objekt Color, Linetype selbstständig
    else {
      //Color
      entity.Color = lineType switch {
                       Layers.PartLines => Settings2D.Instance.PartColor.ToAcadColor(),
                       Layers.CenterLines => Settings2D.Instance.CenterLineColor.ToAcadColor(),
                       Layers.HelpLines => Settings2D.Instance.HelpLineColor.ToAcadColor(),
                       Layers.MarkPoints => LineColor.Green.ToAcadColor(),
                       _  => LineColor.White.ToAcadColor()
                     };

      //LineType
      entity.Linetype = lineType switch {
                          Layers.PartLines => Settings2D.Instance.PartLineType.ToAcadLinetype(),
                          Layers.CenterLines => Settings2D.Instance.CenterLineLineType.ToAcadLinetype(),
                          Layers.HelpLines => Settings2D.Instance.HelpLineLineType.ToAcadLinetype(),
                          Layers.MarkPoints => LineType.Solid.ToAcadLinetype(),
                          _  => LineType.Solid.ToAcadLinetype()
                        };
    }
  }

  /// <summary>
  /// Maps each color to an AutoCAD Color Index, e.g. Red to 1 and Gray to 8; unknown values get 7,
  /// the same as White.
  /// </summary>
  public static Autodesk.AutoCAD.Colors.Color ToAcadColor(this LineColor color) 
    => color switch {
         LineColor.White     => Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, 7),
         LineColor.Gray      => Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, 8),
         LineColor.LightGray => Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, 9),
         LineColor.Yellow    => Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, 2),
         LineColor.Red       => Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, 1),
         LineColor.Black     => Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, 0),
         LineColor.Green     => Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, 3),
         LineColor.Cyan      => Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, 4),
         LineColor.Blue      => Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, 5),
         LineColor.Magenta   => Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, 6),
         _                   => Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, 7)
       };

  /// <summary>
  /// Returns the AutoCAD line type name and, as a side effect, loads that line type into the
  /// drawing if its table lacks it.
  /// </summary>
  public static string ToAcadLinetype(this LineType type) {
    var lineType = type switch {
                     LineType.Solid   => "CONTINUOUS",
                     LineType.Dash    => "ACAD_ISO02W100",
                     LineType.DashDot => "ACAD_ISO10W100",
                     LineType.Dot     => "ACAD_ISO07W100",
                     _   => "CONTINUOUS"
                   };

    using ModelSpace modelSpace = new();
    using var ltt = modelSpace.GetObject(modelSpace.DB.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;
    // Loading happens only when the table was found and lacks the name; if the cast yields null
    // nothing is loaded and the name is still returned.
    if (ltt?.Has(lineType) == false) {
      modelSpace.DB.LoadLineTypeFile(lineType, "acad.lin");
      modelSpace.Commit();
    }

    return lineType;
  }

  /// <summary>
  /// Adds the layer only if absent; the table is opened for read and upgraded to write just before
  /// adding. The caller must commit.
  /// </summary>
  private static void AddLayer(string LayerName, ModelSpace modelSpace) {
    using var lt = modelSpace.GetObject(modelSpace.DB.LayerTableId, OpenMode.ForRead) as LayerTable;
    if (!lt.Has(LayerName)) {
      LayerTableRecord ltr = new() { Name = LayerName };
      lt.UpgradeOpen();
      lt.Add(ltr);
      modelSpace.AddNewlyCreatedDBObject(ltr, true);
    }
  }
}
