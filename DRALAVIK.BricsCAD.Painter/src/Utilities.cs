using System;

using Bricscad.ApplicationServices;
using DB = Teigha.DatabaseServices;
using DBObject = Teigha.DatabaseServices.DBObject;
using Interface2D = DRALAVIK.BricsCAD.Painter.Interface2D;

namespace DRALAVIK.BricsCAD.Painter
{
  /// <summary>
  /// an assortment of conversion utility functions
  /// </summary>
  static class Utilities
  {
    public static void Swap<T>(ref T lhs, ref T rhs)
    {
      T tmp = lhs;
      lhs = rhs;
      rhs = tmp;
    }

    /// <summary>
    /// puts the AutoCAD.DatabaseServices.Entity or derived type on a selected BCAD layer
    /// alternatively, if not using BCAD layers, all there is left is to set the line color
    /// </summary>
    /// <param name="entity">the object instance to place on a different layer or with modified color</param>
    /// <param name="lineType">the option from a collection to select from what should be used</param>
    public static void SetObjLayerColorLineType(this DB.Entity entity, Interface2D.Layers lineType)
    {
      // Layer mode and colour mode exclude each other. In layer mode the entity's colour is left
      // untouched.
      if (Settings2D.Instance.UseLayer)
      {
        // An empty name means keep the entity's current layer. MarkPoints always go to
        // "Markpoints", whatever the settings say.
        string layer = lineType switch
        {
          Interface2D.Layers.PartLines => Settings2D.Instance.PartUseActualLayer 
                                          ? string.Empty 
                                          : Settings2D.Instance.PartLayerName,
          Interface2D.Layers.CenterLines => Settings2D.Instance.CenterlineUseActualLayer 
                                          ? string.Empty 
                                          : Settings2D.Instance.CenterlineLayerName,
          Interface2D.Layers.HelpLines => Settings2D.Instance.HelplineUseActualLayer 
                                          ? string.Empty 
                                          : Settings2D.Instance.HelplineLayerName,
          Interface2D.Layers.MarkPoints => "Markpoints",
          _ => string.Empty
        };
        if (!string.IsNullOrEmpty(layer))
        {
          try
          {
            // Assigning a layer name that is not in the table throws. The catch creates the layer
            // through its own ModelSpace and retries once, and a second failure propagates.
            entity.Layer = layer;
          }
          catch
          {
            using ModelSpace modelSpace = new ModelSpace();
            AddLayer(layer, modelSpace);
            modelSpace.Commit();
            entity.Layer = layer;
          }
        }
      }
      else
      {
        // MarkPoints are always green and unknown kinds white, independent of the settings.
        entity.Color = lineType switch
        {
          Interface2D.Layers.PartLines => Settings2D.Instance.PartColor.ToAcadColor(),
          Interface2D.Layers.CenterLines => Settings2D.Instance.CenterLineColor.ToAcadColor(),
          Interface2D.Layers.HelpLines => Settings2D.Instance.HelpLineColor.ToAcadColor(),
          Interface2D.Layers.MarkPoints => Interface2D.LineColor.Green.ToAcadColor(),
          _ => Interface2D.LineColor.White.ToAcadColor()
        };
      }
    }

    /// <summary>
    /// Convert a LineColor into an AutoCAD.DatabaseServices.Color instance
    /// </summary>
    /// <param name="color">the object instance to convert to an AutoCAD.DatabaseServices.Color instance</param>
    public static Teigha.Colors.Color ToAcadColor(this Interface2D.LineColor color)
    {
      // The enum values are not ACI indices, so each colour is mapped by name. Example:
      // LineColor.Red is 3 in the enum but ACI 1.
      return color switch
      {
        Interface2D.LineColor.White => Teigha.Colors.Color.FromColorIndex(Teigha.Colors.ColorMethod.ByAci, 7),
        Interface2D.LineColor.Gray => Teigha.Colors.Color.FromColorIndex(Teigha.Colors.ColorMethod.ByAci, 8),
        Interface2D.LineColor.LightGray => Teigha.Colors.Color.FromColorIndex(Teigha.Colors.ColorMethod.ByAci, 9),
        Interface2D.LineColor.Yellow => Teigha.Colors.Color.FromColorIndex(Teigha.Colors.ColorMethod.ByAci, 2),
        Interface2D.LineColor.Red => Teigha.Colors.Color.FromColorIndex(Teigha.Colors.ColorMethod.ByAci, 1),
        Interface2D.LineColor.Black => Teigha.Colors.Color.FromColorIndex(Teigha.Colors.ColorMethod.ByAci, 0),
        Interface2D.LineColor.Green => Teigha.Colors.Color.FromColorIndex(Teigha.Colors.ColorMethod.ByAci, 3),
        Interface2D.LineColor.Cyan => Teigha.Colors.Color.FromColorIndex(Teigha.Colors.ColorMethod.ByAci, 4),
        Interface2D.LineColor.Blue => Teigha.Colors.Color.FromColorIndex(Teigha.Colors.ColorMethod.ByAci, 5),
        Interface2D.LineColor.Magenta => Teigha.Colors.Color.FromColorIndex(Teigha.Colors.ColorMethod.ByAci, 6),
        Interface2D.LineColor.ByLayer => Teigha.Colors.Color.FromColorIndex(Teigha.Colors.ColorMethod.ByLayer, 256),
        _ => Teigha.Colors.Color.FromColorIndex(Teigha.Colors.ColorMethod.ByAci, 7),
      };
    }

    /// <summary>
    /// convert the LineType enum value to string, which is used in all AutoCAD API to define the different appearances
    /// of a Linetype.
    /// </summary>
    /// <param name="type">the object instance to convert to an AutoCAD.DatabaseServices.LineType instance</param>
    public static string ToAcadLinetype(this Interface2D.LineType type)
    {
      // Unknown values fall back to CONTINUOUS.
      string name = type switch
      {
        Interface2D.LineType.Solid => "CONTINUOUS",
        Interface2D.LineType.Dash => "ACAD_ISO02W100",
        Interface2D.LineType.DashDot => "ACAD_ISO10W100",
        Interface2D.LineType.Dot => "ACAD_ISO07W100",
        Interface2D.LineType.ByLayer => "BYLAYER",
        _ => "CONTINUOUS"
      };
      using ModelSpace ms = new ModelSpace();
      using (DB.LinetypeTable lt = (ms.GetObject(ms.DB.LinetypeTableId, DB.OpenMode.ForRead) as DB.LinetypeTable)!)
      {
        // The linetype is loaded from acad.lin only when the table lacks it, so repeated calls
        // reuse it.
        if (!lt.Has(name))
        {
          ms.DB.LoadLineTypeFile(name, "acad.lin");
        }
      }
      return name;
    }

    /// <summary>
    /// creates a new BCAD.Layer and add it to the Layrertable
    /// </summary>
    /// <param name="LayerName">the name of the new layer </param>
    /// <param name="modelSpace">containing database instance performing the AutoCAD API calls for Use, operations and disposal</param>
    /// <remarks>the modelspace instance parameter should come from its BCAD.Utils.Database containing the transaction</remarks>
    private static void AddLayer(string LayerName, ModelSpace modelSpace)
    {
      using DB.LayerTable lt = (modelSpace.GetObject(modelSpace.DB.LayerTableId, DB.OpenMode.ForRead) as DB.LayerTable)!;
      // An existing layer of that name is left as it is.
      if (!lt.Has(LayerName))
      {
        DB.LayerTableRecord ltr = new DB.LayerTableRecord
        {
          Name = LayerName
        };

        // The table was opened for read, so Add needs it upgraded to write first.
        lt.UpgradeOpen();
        lt.Add(ltr);

        // The new record must be registered with the same transaction that opened the table.
        modelSpace.AddNewlyCreatedDBObject(ltr, true);
      }
    }
  }
}
