/*
 * Generates a pipe support through an external OLE server from geometry taken from the drawing,
 * then swaps it in for the support selected before. CreateSupport reads a support definition for a
 * configuration number and hands its points, normals and sizes to RunLicad. RunLicad converts the
 * Teigha geometry into the support library's Point and Vector types and packs it into
 * InputParameters. It attaches the event handlers and starts the build; a NewSupport event both
 * builds the CAD geometry and raises a local flag. Only when that flag is set is the old block
 * reference and its block definition erased. DelSupport and ProjectDirectory are separate entry
 * points that delete a support by mark number and read a project folder from the drawing's custom
 * properties.
 */
using Bricscad.ApplicationServices;
using BricscadApplication = Bricscad.ApplicationServices.Application;
using DRALAVIK.BricsCAD.Plugin.Jig;
using DRALAVIK.BricsCAD.Plugin.Properties;
using DRALAVIK.Support.Classes;
using DRALAVIK.Support.Interface;
using DRALAVIK.Support.OLE;
using DRALAVIK.Support.OLE.Project;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using Point = DRALAVIK.Support.Classes.Point;
using Vector = DRALAVIK.Support.Classes.Vector;

namespace DRALAVIK.BricsCAD.Plugin
{
    public class LICAD
    {
        protected static void RunLicad(Teigha.DatabaseServices.ObjectId OldSupOid, string sHangerMarkNo, int ConfigNo, Teigha.Geometry.Point3d PipeCenter, Teigha.Geometry.Vector3d SupportOrientation, Teigha.Geometry.Point3d ConPoint,
                           Teigha.Geometry.Vector3d ConPointNormal, Teigha.Geometry.Point3d ConPoint2, Teigha.Geometry.Vector3d ConPoint2Normal, double PipeDiameter, double Trapeze2Zoffset, double Width, string PipeKind)
        {
            // The method and class names found by reflection feed only the start message logged
            // below; the same pattern recurs in the other entry points.
            var NameThisSub = System.Reflection.MethodBase.GetCurrentMethod().Name;
            var ClassnameThisSub = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName;
            GlobalFunctions.LogAndPrint(ClassnameThisSub + "." + NameThisSub + " started");

            // calculate scaling from standard MM2 Pipe Diameter
            double Scaling = UnitConverter.MM2AcadUnits(BricscadApplication.DocumentManager.MdiActiveDocument.Database);

            // hier werden die daten aus den config-files geholt
            Support.OLE.Project.IProjectInfo projectInfo = null;
            // If reading the current project fails, the error is only logged and projectInfo stays
            // null, which later lets the server's own project be adopted into the configuration.
            try
            {
                projectInfo = Configuration.Instance.CurrentDrawingSettings.ProjectConfiguration?.CurrentProject;
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogAndPrint(ex);
            }

            // The lambda subscribed to NewSupport captures this local, so it is still false after
            // Build unless at least one support event arrived.
            var built = false;
            try
            {
                Point Con2Center = null;
                Vector Con2Normal = null;
                // The second connection point and normal are passed only for configuration 4;
                // every other configuration passes null for both.
                if (ConfigNo == 4)
                {
                    Con2Center = new Point(ConPoint2.X, ConPoint2.Y, ConPoint2.Z);
                    Con2Normal = new Vector(ConPoint2Normal.X, ConPoint2Normal.Y, ConPoint2Normal.Z);
                }

                DRALAVIK.Support.OLE.InputParameters In = new InputParameters("2020", sHangerMarkNo, "", ConfigNo, new Point(PipeCenter.X, PipeCenter.Y, PipeCenter.Z),
                    new Vector(SupportOrientation.X, SupportOrientation.Y, SupportOrientation.Z),
                    new Point(ConPoint.X, ConPoint.Y, ConPoint.Z),
                    new Vector(ConPointNormal.X, ConPointNormal.Y, ConPointNormal.Z), Con2Center, Con2Normal,
                    PipeDiameter, Trapeze2Zoffset, Width, PipeKind, projectInfo, "");

                DRALAVIK.Support.OLE.Licad licadOle = new DRALAVIK.Support.OLE.Licad(In, DRALAVIK.LICAD.Versions.LicadV10, false);
                SupportBuilder.UseZoomToSupport = false;

                // Handlers are attached before Build so that hints, log lines, exceptions and new
                // supports raised during the build reach them.
                IFactory factory = licadOle;
                factory.Hint += EventHandlerHint;
                factory.Log += GlobalFunctions.LogAndPrint;
                factory.Exception += LicadOle_ExceptionHandler;
                factory.NewSupport += SupportBuilder.BuildFromOLE;
                // Multicast delegates run in subscription order, so the flag is set only after
                // BuildFromOLE returns; if BuildFromOLE throws, this handler does not run and the
                // old support is kept.
                factory.NewSupport += support => built = true;

                factory.Build();

                // An inner try keeps a failure while reading the project from cancelling an
                // already finished build; such a failure is only logged.
                try
                {
                    // Assigning the currently used(!) project to the Licad.Project object
                    // actually sets the ObjectId of LICAD to this value!!
                    Support.OLE.Project.IProjectInfo prjInfo = licadOle.GetProjectInfo();

                    // The server's project is stored only when none was configured before this
                    // run, so an existing project choice is never replaced.
                    if (projectInfo == null && prjInfo != null)
                    {
                        // tell configuration system about the current project
                        var PC = Configuration.Instance.CurrentDrawingSettings.ProjectConfiguration ?? new ProjectConfiguration(-1, new System.Collections.Generic.List<ProjectInfo>());
                        PC.CurrentProject = prjInfo;
                        Configuration.Instance.CurrentDrawingSettings.ProjectConfiguration = PC;
                    }
                }
                catch (System.Exception ex)
                {
                    GlobalFunctions.LogAndPrint(ex);
                }
            }
            catch (System.Exception ex)
            {
                // Any failure in building or handler setup ends the method here, so the erase step
                // and the screen refresh below are skipped.
                GlobalFunctions.ShowExceptionMessage("Calling Licad.GenerateSupport causes:", ex);
                return;
            }

            BricscadApplication.MainWindow.Visible = true;

            // The old support is erased only after a new support was built, so a failed OLE call
            // never leaves the drawing without a support.
            if (OldSupOid != Teigha.DatabaseServices.ObjectId.Null && built)
            {
                try
                {
                    Bricscad.ApplicationServices.Document doc = BricscadApplication.DocumentManager.MdiActiveDocument;
                    using (DatabaseAccess da = DatabaseAccess.Create(doc, false))
                    {
                        // delete CAD part
                        using (Teigha.DatabaseServices.BlockReference br = da.GetObject(OldSupOid, Teigha.DatabaseServices.OpenMode.ForRead) as Teigha.DatabaseServices.BlockReference)
                        {
                            using (Teigha.DatabaseServices.BlockTableRecord btr = da.GetObject(br.BlockTableRecord, Teigha.DatabaseServices.OpenMode.ForRead) as Teigha.DatabaseServices.BlockTableRecord)
                            {
                                // Both objects are opened for read and then upgraded, so the write
                                // access is requested only once both have been found.
                                br.UpgradeOpen();
                                br.Erase();

                                btr.UpgradeOpen();
                                // The block definition is erased along with its reference, so the
                                // old support leaves behind neither an insert nor a definition.
                                btr.Erase();

                                // Commit runs inside both using blocks, before either object is
                                // disposed.
                                da.Commit();
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    GlobalFunctions.LogAndPrint(ex);
                }
            }

            BricscadApplication.UpdateScreen();                                               // Aktualisiert alle Ansichten
            BricscadApplication.DocumentManager.MdiActiveDocument.Editor.UpdateScreen();      // Aktualisiert Cursor
            BricscadApplication.DocumentManager.MdiActiveDocument.Editor.Regen();             // Aktualisiert alle ViewPorts
            BricscadApplication.MainWindow.Visible = true;
        }

        /// <summary>
        /// Builds the alert shown when the server reports an unsupported version. A missing major
        /// or minor number is printed as "?", so major 9 with no minor gives "9.?". The hint is
        /// added in parentheses only when it is not empty.
        /// </summary>
        private static void LicadOle_UnKnownVersionException(DRALAVIK.LICAD.Versions.UnKnownVersionException uvex)
        {
            // The version of the calling assembly supplies the plugin version printed in the first
            // line of the message.
            var appVersion = System.Reflection.Assembly.GetCallingAssembly().GetName().Version;

            string strLicadMajor = uvex.UnknownMajorVersion.HasValue ? uvex.UnknownMajorVersion.Value.ToString() : "?";
            string strLicadMinor = uvex.UnknownMinorVersion.HasValue ? uvex.UnknownMinorVersion.Value.ToString() : "?";

            string strHint = string.IsNullOrEmpty(uvex.Hint) ? string.Empty : " (" + uvex.Hint + ")";

            StringBuilder sbMsg = new StringBuilder();
            sbMsg.AppendLine(string.Format("Your DRALAVIK plugin for AutoCAD has the version number {0}.{1}", appVersion.Major, appVersion.Minor));
            sbMsg.AppendLine("and the LICAD" + strHint + " OLE server has version " + strLicadMajor + "." + strLicadMinor + ".");
            sbMsg.AppendLine();
            sbMsg.AppendLine("This version is not supported by the current plugin.");
            sbMsg.AppendLine("Please look on our WEB site, if an update for this plugin is available!");

            BricscadApplication.ShowAlertDialog(sbMsg.ToString());
        }

        /// <summary>
        /// Routes exceptions reported by the OLE factory: a version mismatch becomes a user alert,
        /// and every other exception is only logged.
        /// </summary>
        private static void LicadOle_ExceptionHandler(Exception e)
        {
            var ex = e as DRALAVIK.LICAD.Versions.UnKnownVersionException;
            if (ex != null)
            {
                LicadOle_UnKnownVersionException(ex);
            }
            else
                GlobalFunctions.LogAndPrint(e);
        }

        /// <summary>
        /// Only the hint that the server is not registered has any effect; every other hint value
        /// is ignored.
        /// </summary>
        private static void EventHandlerHint(Hint hint)
        {
            switch (hint)
            {
                case Hint.LicadIsNotRegistered:
                    MessageBox.Show(Resources.It_seems_that_LICAD_10_isnt_installed_ABORTING, "",
                        MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                    break;
            }
        }

        /// <summary>
        /// Releases a COM reference and swallows any error from the release; the caller's variable
        /// is set to null through the ref parameter in every case.
        /// </summary>
        private static void MyReleaseComObject(ref object Obj)
        {              // release OLE object for LCI3D program
            try
            {
                if (Obj != null)
                {
                    Marshal.ReleaseComObject(Obj);
                }
            }
            catch { }
            Obj = null;
        }

        /// <summary>
        /// Scans the drawing's custom summary properties and returns the value of the first key
        /// matching the project directory name, or an empty string when there is none.
        /// </summary>
        private static string GetCurrentLicadProjectDirectory4CurrentDwg()
        {
            var NameThisSub = System.Reflection.MethodBase.GetCurrentMethod().Name;
            var ClassnameThisSub = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName;
            GlobalFunctions.LogAndPrint(ClassnameThisSub + "." + NameThisSub + " started");

            Bricscad.ApplicationServices.Document CurrentDoc = BricscadApplication.DocumentManager.MdiActiveDocument;
            Teigha.DatabaseServices.Database db = CurrentDoc.Database;
            var it = db.SummaryInfo.CustomProperties;
            it.Reset();
            while (it.MoveNext())
            {
                string sPropName1 = "DRALAVIK_LICAD_V10_PRJ_DIR";
                // Upper-casing the key with the invariant culture and comparing it to an
                // all-uppercase name makes the match case-insensitive.
                if (((string)it.Key).ToUpperInvariant().Equals(sPropName1))
                {
                    return ((string)it.Value);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Logs its own start and delegates to the per-drawing lookup, so the result always comes
        /// from the active document.
        /// </summary>
        private static string GetCurrentLicadProjectDirectory()
        {
            var NameThisSub = System.Reflection.MethodBase.GetCurrentMethod().Name;
            var ClassnameThisSub = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName;
            GlobalFunctions.LogAndPrint(ClassnameThisSub + "." + NameThisSub + " started");
            return GetCurrentLicadProjectDirectory4CurrentDwg();
        }

        #region Static Methods
        /// <summary>
        /// Each read logs and re-reads the drawing properties; no value is cached between calls.
        /// </summary>
        public static string ProjectDirectory
        {
            get
            {
                var NameThisSub = System.Reflection.MethodBase.GetCurrentMethod().Name;
                var ClassnameThisSub = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName;
                GlobalFunctions.LogAndPrint(ClassnameThisSub + "." + NameThisSub + " started");

                return GetCurrentLicadProjectDirectory();
            }
        }

        /// <summary>
        /// ConfigNo is passed by reference but only read here, and RunLicad gets the configuration
        /// number from the definition info rather than from this argument.
        /// </summary>
        public static void CreateSupport(ref int ConfigNo)
        {
            var NameThisSub = System.Reflection.MethodBase.GetCurrentMethod().Name;
            var ClassnameThisSub = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName;
            GlobalFunctions.LogAndPrint(ClassnameThisSub + "." + NameThisSub + " started");

            try
            {
                GlobalFunctions.LogAndPrint("Get Position of Support from AutoCAD");
                ISupportDef SupportDefinition = SupportDef.Create();
                // A null info means no support position was obtained, and the method then ends
                // without calling the server.
                ISupportDefInfo SuppDefInfo = SupportDefinition.GetInfo(ConfigNo);
                if (SuppDefInfo != null)
                {
                    // The support selected earlier in GlobalObjects is passed as the one to
                    // replace once the new support has been built.
                    RunLicad(GlobalObjects.SelectedSupportOid, SuppDefInfo.HangerMarkNo, SuppDefInfo.ConfigNo, SuppDefInfo.PipeCenter,
                        SuppDefInfo.SupportOrientation, SuppDefInfo.ConPoint, SuppDefInfo.ConPointNormal, SuppDefInfo.ConPoint2, SuppDefInfo.ConPoint2Normal,
                        SuppDefInfo.PipeDiameter, SuppDefInfo.Trapeze2Zoffset, SuppDefInfo.Width, SuppDefInfo.PipeKind);
                }
            }
            catch (System.Exception ex)
            {
                GlobalFunctions.ShowExceptionMessage(ex);
            }
        }

        /// <summary>
        /// Deletes a support by mark number through a server instance created without a project.
        /// Server errors of type LicadException go to the command line as plain text, while any
        /// other exception opens a message dialog.
        /// </summary>
        public static void DelSupport(string sHangerMarkNo)
        {
            // receiving value of user interface
            Bricscad.EditorInput.Editor editor = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            try
            {
                // call OLE
                DRALAVIK.Support.OLE.Licad licadOle = new DRALAVIK.Support.OLE.Licad("2020", (Support.OLE.Project.IProjectInfo)null, false);
                licadOle.Delete(sHangerMarkNo, "");
            }
            catch (LicadException ex)
            {
                editor.WriteMessage(Environment.NewLine + ex.Message);
            }
            catch (System.Exception ex)
            {
                GlobalFunctions.ShowExceptionMessage(ex);
            }
        }
        #endregion
    }

}
