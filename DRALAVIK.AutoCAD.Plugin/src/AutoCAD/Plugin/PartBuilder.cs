/*
 * Turns a catalog part and its parameter values into drawing geometry through a single shared
 * PartBuilder. Each entry point gets a construction for the part, paints it with a fresh Painter,
 * and handles every emitted solid in a NewSolid callback. Insert3D drags the solid into model
 * space with a jig. Insert2D flattens it to entities for a chosen projection before dragging.
 * Export paints into a new side database and saves it as a DWG file. The callbacks read
 * SelectedPart, CurrentPartInfo, Projection and Database, which the entry points set before
 * painting and clear afterwards, so the callbacks only work while Paint is running.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Dravarix.Habitus.Model.Catalogs;
using Dravarix.Habitus.Model.Primitives;
using Dravarix.Dralavik.Constructor;
using Dravarix.Dralavik.Constructor.SingleParts;
using DRALAVIK.AutoCAD.Painter;
using DRALAVIK.LICAD;
using static DRALAVIK.Plugin.Dialogs;
using DRALAVIK.Plugin.Utilities;
using DRALAVIK.Products.Model;
using DRALAVIK.Products.Parameters;
using DRALAVIK.Products.Plugin;
using DRALAVIK.Products.Views;
using DRALAVIK.Support.OLE.Project;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using DRALAVIK.AutoCAD.Plugin.Jig;
using DRALAVIK.Painter;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Exception = System.Exception;


namespace DRALAVIK.AutoCAD.Plugin;

public class PartBuilder
{
  private static PartBuilder instance;
  /// <summary>
  /// Created on first access and reused for all later calls.
  /// </summary>
  public static PartBuilder Instance
  {
    get
    {
      if (instance == null)
        instance = new PartBuilder();
      return instance;
    }
  }

  /// <summary>
  /// Set only while a construction is painted. The NewSolid callbacks attach it to the inserted
  /// geometry.
  /// </summary>
  private PartInfo CurrentPartInfo { get; set; } = null;
  private CatalogItemInfo SelectedPart { get; set; } = null;
  /// <summary>
  /// Not reset after Insert2D, so it keeps the last projection used. Only the 2D callback reads it.
  /// </summary>
  private Projection2D Projection = Projection2D.Unknown;
  /// <summary>
  /// The side database used by Export. It is non-null only between its creation and disposal in
  /// Export.
  /// </summary>
  private Database Database { get; set; } = null;

  PartBuilder()
  { }


  /// <summary>
  /// A new painter per call means each handler subscription lives only for this construction. State
  /// is cleared in finally, also after an error, which shows the part name or "nothing".
  /// </summary>
  public void Insert3D(CatalogItemInfo selectedPart, IEnumerable<IParameter> parameters)
  {
    try
    {
      SelectedPart = selectedPart;
      var construction = Constructor.GetConstructionFor(selectedPart.DralavikPart, parameters);
      var currentPartInfo = new PartInfo(SelectedPart.Name, parameters);
      CurrentPartInfo = currentPartInfo;
      var painter = DRALAVIK.Painter.Painter.Create(new Painter.Builder());
      painter.CurrentConstructionName = currentPartInfo.ToString();
      painter.NewSolid += InsertNewSolid3d;
      construction.Paint(painter);
    }
    catch (Exception ex)
    {
      var hint = "Insert Part";
      var message = $"=========================================================================" + $"{GlobalConsts.CRLF}" + $"AutoCAD version information: {Application.Version}" + $"{GlobalConsts.CRLF}{GlobalConsts.CRLF}" + $"DRALAVIK plugin function \"{hint}\" Selected part number is: {selectedPart?.Name ?? "nothing"}" + $"{GlobalConsts.CRLF}" + $"=========================================================================" + $"{GlobalConsts.CRLF}";
      GlobalFunctions.ShowExceptionMessage(message, ex);
    }
    finally
    {
      SelectedPart = null;
      CurrentPartInfo = null;
    }
  }

  void InsertNewSolid3d(DRALAVIK.Painter.Solid solid)
  {
    // Scales the solid from millimetres to drawing units about the origin. The user then drags it,
    // and it is added to model space only when the drag ends with OK; otherwise it is dropped.
    var graph = solid.Element as Painter.Graphic;
    // A solid without geometry (a skipped primitive) has nothing to place.
    if (graph == null) return;
    var cursor = Mouse.OverrideCursor;
    // The previous override cursor is kept so it can be restored after the drag.
    Mouse.OverrideCursor = Cursors.Wait;
    var scale = UnitConverter.MM2AcadUnits(Application.DocumentManager.MdiActiveDocument.Database);
    graph.TransformBy(Matrix3d.Scaling(scale, Point3d.Origin));
    var jig = new DralavikPartJig(graph, SelectedPart.Name, Point3d.Origin);
    PromptResult pr = Application.DocumentManager.MdiActiveDocument.Editor.Drag(jig);
    if (pr.Status == PromptStatus.OK)
    {
      Point3d position = jig.GetPosition();
      var doc = Application.DocumentManager.MdiActiveDocument;
      using (var trans = DatabaseAccess.Create(doc, false))
      {
        BlockGroupUtils.AddEntityToModelSpace(trans, new[] { graph }, position, CurrentPartInfo);
        doc.Editor.Regen();
      }
    }
    Mouse.OverrideCursor = cursor;
  }


  public void Insert2D(CatalogItemInfo selectedPart, IEnumerable<IParameter> parameters, Projection2D projection)
  {
    try
    {
      SelectedPart = selectedPart;
      Projection = projection;

      var construction = Constructor.GetConstructionFor(selectedPart.DralavikPart, parameters);
      var currentPartInfo = new PartInfo(SelectedPart.Name, parameters);

      CurrentPartInfo = currentPartInfo;
      var painter = DRALAVIK.Painter.Painter.Create(new Painter.Builder());
      painter.CurrentConstructionName = currentPartInfo.ToString();
      painter.NewSolid += InsertNewSolid2d;
      construction.Paint(painter);
    }
    catch (Exception ex)
    {
      var hint = "Insert Part 2D (a)";
      var message = $"=========================================================================" + $"{GlobalConsts.CRLF}" + $"AutoCAD version information: {Application.Version}" + $"{GlobalConsts.CRLF}{GlobalConsts.CRLF}" + $"DRALAVIK plugin function \"{hint}\" Selected part number is: {selectedPart?.Name ?? "nothing"}" + $"{GlobalConsts.CRLF}" + $"=========================================================================" + $"{GlobalConsts.CRLF}";
      GlobalFunctions.ShowExceptionMessage(message, ex);
    }
    finally
    {
      SelectedPart = null;
      CurrentPartInfo = null;
    }
  }

  void InsertNewSolid2d(DRALAVIK.Painter.Solid solid)
  {
    // Elements that are not graphics are skipped, as in the 3D path.
    if (solid.Element is not Painter.Graphic) return;
    var cursor = Mouse.OverrideCursor;
    Mouse.OverrideCursor = Cursors.Wait;
    try
    {
      using (var graph = solid.Element as Painter.Graphic)
      {
        var doc = Application.DocumentManager.MdiActiveDocument;

        // transform to drawing units
        var scale = UnitConverter.MM2AcadUnits(doc.Database);
        graph.TransformBy(Matrix3d.Scaling(scale, Point3d.Origin));

        // Tags the part with the upper-cased projection name, e.g. Projection2D.Unknown gives
        // "UNKNOWN".
        CurrentPartInfo.TwoD = Projection.ToString().ToUpperInvariant();

        var entList = new List<Entity>();
        using (var converter = new Painter.Flat2D())
        {
          // The solid is flattened into a list of separate entities. The using block disposes the
          // solid itself when it ends.
          converter.MakeFlat(graph, Projection.ToFlat2D(), ref entList);
        }

        var jig = new DralavikPart2DJig(entList, SelectedPart.Name, Point3d.Origin);
        PromptResult pr = Application.DocumentManager.MdiActiveDocument.Editor.Drag(jig);
        if (pr.Status == PromptStatus.OK)
        {
          try
          {
            using (var trans = DatabaseAccess.Create(doc, false))
            {
              BlockGroupUtils.AddEntityToModelSpace(trans, entList, jig.Position, CurrentPartInfo);
              trans.Commit();
            }
            doc.Editor.Regen();

          }
          catch (Exception ex)
          {
            // The insertion error is rethrown with its full text and reported by the outer catch
            // as "Insert Part 2D (b)". In that case the 2D settings are not stored.
            throw new Exception($"Error during inserting block after jig drag: {ex}");
          }
          // The 2D settings are stored in the document only after a successful insertion.
          Settings.Instance.Settings2D.StoreToActiveDocument();
        }

        try
        {
          // The flattened entities are disposed whatever the drag result. Errors during disposal
          // are ignored.
          entList.ForEach(ent => ent.Dispose());
          entList.Clear();
          entList = null;
        }
        catch (Exception)
        {
          // ignored
        }

        Mouse.OverrideCursor = cursor;
      }
    }
    catch (Exception e)
    {
      Mouse.OverrideCursor = cursor;

      var hint = "Insert Part 2D (b)";
      var message = $"=========================================================================" + $"{GlobalConsts.CRLF}" + $"AutoCAD version information: {Application.Version}" + $"{GlobalConsts.CRLF}{GlobalConsts.CRLF}" + $"DRALAVIK plugin function \"{hint}\" Selected part number is: {SelectedPart?.Name ?? "nothing"}" + $"{GlobalConsts.CRLF}" + $"=========================================================================" + $"{GlobalConsts.CRLF}";
      GlobalFunctions.ShowExceptionMessage(message, e);
    }
  }

  /// <summary>
  /// Pumping an empty delegate at Background priority first lets queued higher-priority UI work on
  /// the export window run. The part is then drawn into a new database that is temporarily made the
  /// working database. It is saved as "&lt;PartInfo&gt;.dwg" in ExportFolder, which is created if
  /// missing. The finally block always restores the previous working database and disposes the side
  /// one.
  /// </summary>
  public void Export(CatalogItemInfo selectedPart, IEnumerable<IParameter> parameters, string ExportFolder)
  {
    Dispatcher currentDispatcher = ExportWindow.Dispatcher;
    currentDispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
    Database workingDatabase = HostApplicationServices.WorkingDatabase;
    try
    {
      Database = new Database(true, true);
      HostApplicationServices.WorkingDatabase = Database;

      PartInfo currentPartInfo = DrawPart(selectedPart, parameters);

      // draw
      #region Save drawing

      var di = Directory.CreateDirectory(ExportFolder);
      var partDwg = Path.Combine(di.FullName, $"{currentPartInfo}.dwg");
      // Save the new drawing
      Database.SaveAs(partDwg, DwgVersion.Current);
      #endregion

      // Out
      HostApplicationServices.WorkingDatabase = workingDatabase;
    }
    catch (Exception)
    {
      throw;
    }
    finally
    {
      HostApplicationServices.WorkingDatabase = workingDatabase;
      Database.Dispose();
      Database = null;
    }
  }

  /// <summary>
  /// Paints the part into the current Database through ExportNewSolid3d. The returned PartInfo's
  /// ToString gives the file name used by Export.
  /// </summary>
  PartInfo DrawPart(CatalogItemInfo selectedPart, IEnumerable<IParameter> parameters)
  {
    var construction = Constructor.GetConstructionFor(selectedPart.DralavikPart, parameters);
    var painter = DRALAVIK.Painter.Painter.Create(new Painter.Builder());
    var currentPartInfo = new PartInfo(selectedPart.Name, parameters);
    try
    {
      CurrentPartInfo = currentPartInfo;
      painter.CurrentConstructionName = currentPartInfo.ToString();
      painter.NewSolid += ExportNewSolid3d;
      construction.Paint(painter);
    }
    finally
    {
      CurrentPartInfo = null;
    }
    return currentPartInfo;
  }

  /// <summary>
  /// Units are taken from the export database rather than the active document. Each solid is placed
  /// at the origin with no jig.
  /// </summary>
  void ExportNewSolid3d(DRALAVIK.Painter.Solid solid)
  {
    var graph = solid.Element as Painter.Graphic;
    if (graph == null) return;
    var scale = UnitConverter.MM2AcadUnits(Database);
    graph.TransformBy(Matrix3d.Scaling(scale, Point3d.Origin));

    using (var trans = DatabaseAccess.Create(Database))
    {
      BlockGroupUtils.AddEntityToModelSpace(trans, new[] { graph }, Point3d.Origin, CurrentPartInfo);
    }

  }
}
