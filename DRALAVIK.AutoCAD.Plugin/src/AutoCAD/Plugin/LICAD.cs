/*
 * Bridges Plant 3D supports and the LICAD OLE server. CreateSupport reads the placement of a
 * support from the drawing and passes it to RunLicad. RunLicad converts AutoCAD points and vectors
 * into the library's own Point and Vector types, runs a LICAD V10 factory, and lets SupportBuilder
 * draw each support the factory raises. The previously selected support and its block definition
 * are erased only when a new support was produced, and the drawing is then regenerated. Factory
 * hints and exceptions are routed to dialogs or the log, and the project directory is read again
 * from the P&ID project settings on every request.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.ProcessPower.PnP3dObjects;
using Autodesk.AutoCAD.Geometry;
using Autodesk.ProcessPower.PlantInstance;
using Autodesk.ProcessPower.ProjectManager;
using DRALAVIK.Support.OLE;
using DRALAVIK.AutoCAD.Painter;
using DRALAVIK.Support.Interface;
using DRALAVIK.LICAD;
using DRALAVIK.AutoCAD.Plugin.Properties;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Point = DRALAVIK.Support.Classes.Point;
using Vector = DRALAVIK.Support.Classes.Vector;


namespace DRALAVIK.AutoCAD.Plugin;

public class LICAD
{
  /// <summary>
  /// Builds one support through LICAD and replaces the old one. An exception during conversion,
  /// factory build or event handling returns early. In that case nothing is erased, the screen is
  /// not refreshed and the main window is not shown again. Failures while reading or storing
  /// project info, or while erasing, are only logged.
  /// </summary>
  protected static void RunLicad(ObjectId OldSupOid, string sHangerMarkNo, int ConfigNo, Point3d PipeCenter, Vector3d SupportOrientation, Point3d ConPoint, Vector3d ConPointNormal, Point3d ConPoint2, Vector3d ConPoint2Normal, double PipeDiameter, double Trapeze2Zoffset, double Width, string PipeKind)
  {
    var methodName = MethodBase.GetCurrentMethod().Name;
    var thisName = MethodBase.GetCurrentMethod().DeclaringType.FullName;
    GlobalFunctions.LogAndPrint(thisName + "." + methodName + " started");

    var mm2acAd_units = UnitConverter.MM2AcadUnits(Application.DocumentManager.MdiActiveDocument.Database);

    DRALAVIK.Support.OLE.Project.IProjectInfo projectInfo = null;
    try
    {
      // A failure here leaves projectInfo null. The block after Build then treats this as no
      // project configured and may fill it from LICAD.
      projectInfo = DRALAVIK.AutoCAD.Plugin.Configuration.Instance.CurrentDrawingSettings.ProjectConfiguration?.CurrentProject;
    }
    catch (Exception ex)
    {
      GlobalFunctions.LogAndPrint(ex);
    }

    var built = false;
    try
    {
      DRALAVIK.Support.Classes.Point Con2Point = null;
      // The second connection point and its normal are only passed for configuration 4. For any
      // other ConfigNo, ConPoint2 and ConPoint2Normal are ignored and null is passed in their
      // place.
      if (ConfigNo == 4)
      {
        Con2Point = new Point(ConPoint2.X, ConPoint2.Y, ConPoint2.Z);
      }

      DRALAVIK.Support.Classes.Vector Con2NormalVector = null;
      if (ConfigNo == 4)
      {
        Con2NormalVector = new Vector(ConPoint2Normal.X, ConPoint2Normal.Y, ConPoint2Normal.Z);
      }

      var inputParameters = new InputParameters("2020", sHangerMarkNo, String.Empty, ConfigNo, new Point(PipeCenter.X, PipeCenter.Y, PipeCenter.Z), new Vector(SupportOrientation.X, SupportOrientation.Y, SupportOrientation.Z), new Point(ConPoint.X, ConPoint.Y, ConPoint.Z), new Vector(ConPointNormal.X, ConPointNormal.Y, ConPointNormal.Z), Con2Point,
                                            Con2NormalVector, PipeDiameter, Trapeze2Zoffset, Width, PipeKind, projectInfo, string.Empty);

      var licad = new Licad(inputParameters, Versions.LicadV10, false);

      // Zooming to the built support is switched off before the factory runs. This method does not
      // restore the flag afterwards.
      SupportBuilder.UseZoomToSupport = false;

      IFactory factory = licad;
      factory.Hint += EventHandlerHint;
      factory.Log += GlobalFunctions.LogAndPrint;
      factory.Exception += LicadOle_ExceptionHandler;
      factory.NewSupport += SupportBuilder.BuildFromOLE;
      // built turns true only if the factory raises at least one NewSupport. It gates the erasure
      // of the old support below, so a run that yields nothing keeps the existing support.
      factory.NewSupport += support => built = true;
      factory.Build();

      try
      {
        // apply project info to current settings on active drawing
        var activeProjectInfo = licad.GetProjectInfo();
        // The project LICAD used is written back only when the drawing had none configured. If
        // ProjectConfiguration itself is null, the access on the next line throws, and the inner
        // catch only logs it.
        if ((projectInfo == null) && (activeProjectInfo != null))
        {
          var pc = Configuration.Instance.CurrentDrawingSettings.ProjectConfiguration;
          pc.CurrentProject = activeProjectInfo;
          // The configuration object is assigned back through the setter, so the drawing settings
          // hold the changed project.
          Configuration.Instance.CurrentDrawingSettings.ProjectConfiguration = pc;
        }
      }
      catch (Exception ex)
      {
        GlobalFunctions.LogAndPrint(ex);
      }
    }
    catch (Exception exception)
    {
      GlobalFunctions.ShowExceptionMessage("Calling Licad.GenerateSupport causes:", exception);
      return;
    }

    Application.MainWindow.Visible = true;

    // OldSupOid is ObjectId.Null when no support was selected. In that case only a new support is
    // added.
    if (OldSupOid != ObjectId.Null && built)
    {
      // Remove former DRALAVIK support if any
      try
      {
        var doc = Application.DocumentManager.MdiActiveDocument;
        // Both objects are opened for read. If the id does not refer to a Plant Support, the `as`
        // cast yields null, sup.SymbolId throws, and the error is only logged.
        using (var tr = DatabaseAccess.Create(doc, false))
        using (var sup = tr.GetObject(OldSupOid, OpenMode.ForRead) as Autodesk.ProcessPower.PnP3dObjects.Support)
        using (var btr = tr.GetObject(sup.SymbolId, OpenMode.ForRead) as BlockTableRecord)
        {
          // AutoCAD requires write access for Erase, hence the upgrade. The support is erased
          // first, then the block definition holding its graphics.
          sup.UpgradeOpen();
          sup.Erase();
          btr.UpgradeOpen();
          btr.Erase();

          tr.Commit();
        }
      }
      catch (Exception ex)
      {
        GlobalFunctions.LogAndPrint(ex);
      }
    }

    // Update view
    Application.UpdateScreen();
    Application.DocumentManager.MdiActiveDocument.Editor.UpdateScreen();
    Application.DocumentManager.MdiActiveDocument.Editor.Regen();

    // Show the main window
    Application.MainWindow.Visible = true;
  }

  /// <summary>
  /// The plugin version comes from the assembly calling this method. Parts of the server version
  /// that are missing print as "?", so major 10 with no minor shows "10.?".
  /// </summary>
  private static void LicadOle_UnKnownVersionException(Versions.UnKnownVersionException uvex)
  {
    var version = Assembly
      .GetCallingAssembly()
      .GetName()
      .Version;
    var un_major = uvex.UnknownMajorVersion.HasValue ? uvex.UnknownMajorVersion.Value.ToString() : "?";
    var un_minor = uvex.UnknownMinorVersion.HasValue ? uvex.UnknownMinorVersion.Value.ToString() : "?";
    var hint = string.IsNullOrEmpty(uvex.Hint) ? string.Empty : " (" + uvex.Hint + ")";

    var text = new StringBuilder();
    text.AppendLine($"Your DRALAVIK plugin for AutoCAD has the version number {version.Major}.{version.Minor}");
    text.AppendLine($"and the LICAD{hint} OLE server has version {un_major}.{un_minor}.");
    text.AppendLine();
    text.AppendLine("This version is not supported by the current plugin.");
    text.AppendLine("Please look on our WEB site, if an update for this plugin is available!");
    Application.ShowAlertDialog(text.ToString());
  }
  /// <summary>
  /// Version mismatches get an alert dialog. Every other factory exception is only logged.
  /// </summary>
  private static void LicadOle_ExceptionHandler(Exception e)
  {
    if (e is Versions.UnKnownVersionException uvex)
    {
      LicadOle_UnKnownVersionException(uvex);
    }
    else
      GlobalFunctions.LogAndPrint(e);
  }

  /// <summary>
  /// Only the missing-LICAD hint produces a message box. All other hints are ignored.
  /// </summary>
  private static void EventHandlerHint(Hint hint)
  {
    switch (hint)
    {
      case Hint.NoLICAD:
        MessageBox.Show(Resources.It_seems_that_LICAD_10_isnt_installed_ABORTING, string.Empty, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
        break;
    }
  }

  /// <summary>
  /// Errors from the release are swallowed. The caller's variable is set to null in every case,
  /// even when Obj was null or the release failed.
  /// </summary>
  private static void MyReleaseComObject(ref object Obj)
  {
    try
    {
      if (Obj != null)
      {
        System.Runtime.InteropServices.Marshal.ReleaseComObject(Obj);
      }
    }
    catch
    {
      // ignored
    }

    Obj = null;
  }

  /// <summary>
  /// Returns the "PnId" part of the current Plant project, or null when the indexer yields null.
  /// </summary>
  public static Project PnPActiveProject()
  {
    var methodName = MethodBase.GetCurrentMethod().Name;
    var thisName = MethodBase.GetCurrentMethod().DeclaringType.FullName;
    GlobalFunctions.LogAndPrint(thisName + "." + methodName + " started");

    var db = Application.DocumentManager.MdiActiveDocument.Database;
    var prjs = PlantApplication.CurrentProject.ProjectParts;
    var ed = Application.DocumentManager.MdiActiveDocument.Editor;
    var pnIdProject = prjs["PnId"];
    if (pnIdProject == null)
      return null;

    return pnIdProject;
  }
  /// <summary>
  /// Reads the project directory from the General category "DRALAVIK" of the P&amp;ID project; both
  /// names are matched ignoring case. Returns an empty string when nothing matches or reading
  /// fails.
  /// </summary>
  private static string GetCurrentLicadProjectDirectory4Plant3d()
  {
    var methodName = MethodBase.GetCurrentMethod().Name;
    var thisName = MethodBase.GetCurrentMethod().DeclaringType.FullName;
    GlobalFunctions.LogAndPrint(thisName + "." + methodName + " started");

    try
    {
      var pnIdProject = PnPActiveProject();
      if (pnIdProject == null)
        return string.Empty;

      var categories = pnIdProject.GetCategoryNames(CategoryType.General);
      foreach (var category in categories)
      {
        // Categories are compared in upper case, so "Dralavik" matches too.
        if (!category.ToUpperInvariant().Equals("DRALAVIK"))
        {
          continue;
        }

        var details = pnIdProject.GetCategoryDetails(CategoryType.General, category);
        foreach (var item in details)
        {
          if (item.Key.ToUpperInvariant().Equals("LICAD V10 PROJECT DIRECTORY"))
          {
            // The first matching key wins. Any later DRALAVIK category with the same key is never
            // read.
            return item.Value;
          }
        }
      }
    }
    catch (Exception ex)
    {
      GlobalFunctions.LogAndPrint(ex);
    }

    return string.Empty;
  }

  private static string GetCurrentLicadProjectDirectory()
  {
    var methodName = MethodBase.GetCurrentMethod().Name;
    var thisName = MethodBase.GetCurrentMethod().DeclaringType.FullName;
    GlobalFunctions.LogAndPrint(thisName + "." + methodName + " started");

    string ProjectDir;
    ProjectDir = GetCurrentLicadProjectDirectory4Plant3d();

    return ProjectDir;
  }

  /// <summary>
  /// Nothing is cached. Each read logs and queries the P&amp;ID project settings again.
  /// </summary>
  public static string ProjectDirectory
  {
    get
    {
      var methodName = MethodBase.GetCurrentMethod().Name;
      var thisName = MethodBase.GetCurrentMethod().DeclaringType.FullName;
      GlobalFunctions.LogAndPrint(thisName + "." + methodName + " started");

      return GetCurrentLicadProjectDirectory();
    }
  }

  /// <summary>
  /// supportInfo carries its own ConfigNo, and that value, not the argument, is passed to RunLicad.
  /// The support stored in GlobalObjects.SelectedSupportOid becomes the one replaced after a
  /// successful build.
  /// </summary>
  public static void CreateSupport(ref int ConfigNo)
  {
    var methodName = MethodBase.GetCurrentMethod().Name;
    var thisName = MethodBase.GetCurrentMethod().DeclaringType.FullName;
    GlobalFunctions.LogAndPrint(thisName + "." + methodName + " started");

    try
    {
      GlobalFunctions.LogAndPrint("Get Position of Support from AutoCAD");

      var support = SupportDef.Create();
      var supportInfo = support.GetInfo(ConfigNo);

      // A null result from GetInfo ends the command silently, without calling LICAD.
      if (supportInfo != null)
      {
        RunLicad(GlobalObjects.SelectedSupportOid, supportInfo.HangerMarkNo, supportInfo.ConfigNo, supportInfo.PipeCenter, supportInfo.SupportOrientation, supportInfo.ConPoint, supportInfo.ConPointNormal, supportInfo.ConPoint2, supportInfo.ConPoint2Normal, supportInfo.PipeDiameter, supportInfo.Trapeze2Zoffset, supportInfo.Width, supportInfo.PipeKind);
      }
    }
    catch (Exception exception)
    {
      GlobalFunctions.ShowExceptionMessage(exception);
    }
  }

  /// <summary>
  /// Delete support with specific mark number
  /// </summary>
  /// <param name="sHangerMarkNo">
  /// Support mark number
  /// </param>
  public static void DelSupport(string sHangerMarkNo)
  {
    var ed = Application.DocumentManager.MdiActiveDocument.Editor;

    try
    {
      // A LicadException only writes its message to the command line. Any other exception is shown
      // in a dialog.
      var o = new Licad("2020", null, false);
      o.Delete(sHangerMarkNo, string.Empty);
    }
    catch (LicadException exception)
    {
      ed.WriteMessage(Environment.NewLine + exception.Message);
    }
    catch (Exception exception)
    {
      GlobalFunctions.ShowExceptionMessage(exception);
    }
  }
}
