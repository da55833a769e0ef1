/*
 * Creates, replaces and deletes pipe supports by driving LICAD through the Licad class.
 * CreateSupport asks SupportDef.GetInfo for the support geometry and, when it returns 0, hands it
 * to RunLicad. RunLicad converts the AutoCAD points and vectors, adds the project info stored in
 * the drawing and lets LICAD build, and every support LICAD reports goes to
 * SupportBuilder.BuildFromOLE. After a build that produced a support, RunLicad erases the one
 * being replaced, and project info learned from LICAD is written back when the drawing had none.
 * The project folder is read from a custom drawing property.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using DRALAVIK.AutoCAD3D.Plugin.Properties;
using DRALAVIK.LICAD;
using DRALAVIK.Support.Interface;
using DRALAVIK.Support.OLE;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace DRALAVIK.AutoCAD3D.Plugin {
    public class LICAD {
        // COMMON licad utility functions
        protected static void RunLicad(ObjectId OldSupOid, string sHangerMarkNo, int ConfigNo,
            Point3d PipeCenter, Vector3d SupportOrientation,
            Point3d ConPoint, Vector3d ConPointNormal,
            Point3d ConPoint2, Vector3d ConPoint2Normal,
            double PipeDiameter, double Trapeze2Zoffset,
            double Width, string PipeKind) {

            // Each entry point logs "<type>.<method> started", with the method name found by
            // reflection.
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + methodName + " started");

            UnitConverter.MM2AcadUnits(Application.DocumentManager.MdiActiveDocument.Database);
            Support.OLE.Project.IProjectInfo projectInfo = null;
            try {
                // A failure reading the stored project info is only logged, and LICAD then runs
                // with projectInfo null; for example, when CurrentDrawingSettings is null, the
                // member access throws and lands in this catch.
                projectInfo = Configuration.Instance.CurrentDrawingSettings.ProjectConfiguration?.CurrentProject;
            } catch (Exception ex) {
                GlobalFunctions.LogAndPrint(ex);
            }
            bool built = false;
            try {
                Support.Classes.Point connection2Point = null;
                Support.Classes.Vector connection2Normal = null;
                // Only configuration 4 uses a second connection point; for every other ConfigNo
                // both second values go to LICAD as null.
                if (ConfigNo == 4) {
                    connection2Point = new Support.Classes.Point(ConPoint2.X, ConPoint2.Y, ConPoint2.Z);
                    connection2Normal = new Support.Classes.Vector(ConPoint2Normal.X, ConPoint2Normal.Y, ConPoint2Normal.Z);
                }
                Licad licad = new Licad(new InputParameters("2020",
                    sHangerMarkNo, "", ConfigNo,
                    new Support.Classes.Point(PipeCenter.X, PipeCenter.Y, PipeCenter.Z),
                    new Support.Classes.Vector(SupportOrientation.X, SupportOrientation.Y, SupportOrientation.Z),
                    new Support.Classes.Point(ConPoint.X, ConPoint.Y, ConPoint.Z),
                    new Support.Classes.Vector(ConPointNormal.X, ConPointNormal.Y, ConPointNormal.Z),
                    connection2Point, connection2Normal,
                    PipeDiameter, Trapeze2Zoffset,
                    Width, PipeKind, projectInfo, ""), DRALAVIK.LICAD.Versions.LicadV10, false);
                licad.ConfigNoOutOfRange += new Licad.EventConfigNoOutOfRange(EventHandlerConfigNoOutOfRange);
                // Zoom to support is off while LICAD builds, whereas a single-file L3D import
                // turns it on.
                SupportBuilder.UseZoomToSupport = false;
                ((IFactory)licad).Hint += EventHandlerHint;
                ((IFactory)licad).Log += GlobalFunctions.LogAndPrint;
                ((IFactory)licad).Exception += GlobalFunctions.LogAndPrint;
                ((IFactory)licad).NewSupport += SupportBuilder.BuildFromOLE;
                ((IFactory)licad).NewSupport += support => built = true;

                ((IFactory)licad).Build();

                try {
                    Support.OLE.Project.IProjectInfo info = licad.GetProjectInfo();
                    // Project info is written back only when the drawing had none, and the setter
                    // stores it as XML in the drawing.
                    if (projectInfo == null && info != null) {
                        var cfg = Configuration.Instance.CurrentDrawingSettings.ProjectConfiguration;
                        cfg.CurrentProject = info;
                        Configuration.Instance.CurrentDrawingSettings.ProjectConfiguration = cfg;
                    }
                } catch (Exception ex) {
                    GlobalFunctions.LogAndPrint(ex);
                }

            } catch (Exception ex) {
                // A failure anywhere in the build shows the error and returns, so the old support
                // is kept and the screen is not refreshed.
                GlobalFunctions.ShowExceptionMessage("Calling Licad.GenerateSupport causes:", ex);
                return;
            }

            Application.MainWindow.Visible = true;
            // Support wurde oben bereits ersetzt: löscht alte Referenz
            if (OldSupOid != ObjectId.Null && built) {
                try {
                    using (Transaction Tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction()) {
                        using (Application.DocumentManager.MdiActiveDocument.LockDocument()) {
                            using (var oBr = Tr.GetObject(OldSupOid, OpenMode.ForRead) as BlockReference) {
                                using (var oBtr = Tr.GetObject(oBr.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord) {
                                    oBr.UpgradeOpen();
                                    oBr.Erase();
                                    oBtr.UpgradeOpen();
                                    oBtr.Erase();
                                }
                            }
                            // Commit keeps the erase; leaving the transaction without it would
                            // roll the erase back.
                            Tr.Commit();
                        }
                    }
                } catch (Exception ex) {
                    GlobalFunctions.LogAndPrint(ex);
                }
            }
            // Repaints and regenerates so the new support shows and the erased one disappears.
            Application.UpdateScreen();
            Application.DocumentManager.MdiActiveDocument.Editor.UpdateScreen();
            Application.DocumentManager.MdiActiveDocument.Editor.Regen();
            Application.MainWindow.Visible = true;
        }


        //EventHandler for Hinting: 
        private static void EventHandlerHint(Hint hint) {
            // Only LicadNotFound shows a message box; other hints are ignored.
            switch (hint) {
                case Hint.LicadNotFound: {
                        MessageBox.Show(Resources.It_seems_that_LICAD_10_isnt_installed_ABORTING, "", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, MessageBoxOptions.DefaultDesktopOnly);
                        break;
                    }
            }
        }

        //EventHandler for ConfigNoOutOfRange:
        private static void EventHandlerConfigNoOutOfRange(int configNo, Licad.Align alignment) {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            // As the messages state, horizontal pipes allow configurations 1 to 5 and vertical
            // pipes only 4 or 5. Each case logs the rejected number and tells the user on the
            // command line.
            switch (alignment) {
                case Licad.Align.Horizontal: {// horizontal
                        GlobalFunctions.LogAndPrint("Function TranslateConfigNo: Config no out of range Horizontal (1 - 5)! ConfigNo = " + configNo.ToString() + "; Return : 0");
                        ed.WriteMessage(Environment.NewLine + Resources.HorizontalPipeButConfignoNotInRange1To5);
                        break;
                    }
                case Licad.Align.Vertical: {// vertical
                        GlobalFunctions.LogAndPrint("Function TranslateConfigNo: Config no out of range Vertical (4 or 5)! ConfigNo = " + configNo.ToString() + "; Return : 0");
                        ed.WriteMessage(Environment.NewLine + Resources.VerticalPipeButConfigNo4Or5);
                        break;
                    }
            }
        }

        //MyReleaseComObject
        private static void MyReleaseComObject(ref object Obj) {
            // Any error from ReleaseComObject is swallowed. The caller's variable is set to null
            // in every case, because it is passed by ref.
            try {
                if (Obj != null) {
                    Marshal.ReleaseComObject(Obj);
                }
            } catch { }
            Obj = null;
        }

        // returns the directory where the LICAD project file is
        // needed for writing single objects or for creating the report(s)
        private static string GetCurrentLicadProjectDirectory4CurrentDwg() {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + methodName + " started");

            // The drawing's custom properties come as key/value pairs, and Reset starts the scan
            // at the first one.
            System.Collections.IDictionaryEnumerator dict = Application.DocumentManager.MdiActiveDocument.Database.SummaryInfo.CustomProperties;
            dict.Reset();
            while (dict.MoveNext()) {
                string key = "DRALAVIK_LICAD_V10_PRJ_DIR";
                // Property names are compared in upper case, so "dralavik_licad_v10_prj_dir" also
                // matches. The first match wins, and an empty string means the property is not
                // set.
                if (((string)dict.Key).ToUpper().Equals(key))
                    return (string)dict.Value;
            }
            return string.Empty;
        }

        // returns the directory where the LICAD project file is
        // needed for writing single objects or for creating the report(s)
        private static string GetCurrentLicadProjectDirectory() {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + methodName + " started");

            // This only forwards the call after adding its own log line, so reading
            // ProjectDirectory logs three "started" lines before the property is read.
            return GetCurrentLicadProjectDirectory4CurrentDwg();
        }

        public static string ProjectDirectory {
            get {
                string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
                GlobalFunctions.LogAndPrint(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + methodName + " started");
                return GetCurrentLicadProjectDirectory();
            }
        }

        // methods for interaction with external methods

        // Generate a Support
        public static void CreateSupport(ref int ConfigNo) {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            GlobalFunctions.LogAndPrint(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.FullName + "." + methodName + " started");

            try {
                GlobalFunctions.LogAndPrint("Get Position of Support from AutoCAD");
                // GetInfo can change ConfigNo through the ref, and that final value reaches both
                // RunLicad and the caller; the other outputs feed RunLicad unchanged.
                int retVal = SupportDef.GetInfo(ref ConfigNo, out Point3d PipeCenter, out Vector3d SupportOrientation, out Point3d ConPoint, out Vector3d ConPointNormal, out Point3d ConPoint2, out Vector3d ConPoint2Normal, out double PipeDiameter, out double Trapeze2Zoffset, out double Width, out string PipeKind, out string sHangerMarkNo);

                // Any return value other than 0 skips LICAD entirely.
                if (retVal.Equals(0)) {
                    // The shared SelectedSupportOid is passed as the support to replace; when it
                    // is ObjectId.Null, only a new support is built.
                    RunLicad(GlobalObjects.SelectedSupportOid, sHangerMarkNo, ConfigNo,
                        PipeCenter, SupportOrientation, ConPoint, ConPointNormal,
                        ConPoint2, ConPoint2Normal,
                        PipeDiameter, Trapeze2Zoffset, Width, PipeKind);
                }
            } catch (Exception ex) {
                GlobalFunctions.ShowExceptionMessage(ex);
            }
        }

        // Delete a Support
        public static void DelSupport(string sHangerMarkNo) {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            try {
                // A LicadException goes to the command line as plain text; any other error opens
                // the exception dialog.
                new Licad("2020", null, false).Delete(sHangerMarkNo, "");
            } catch (LicadException lex) {
                ed.WriteMessage(Environment.NewLine + lex.Message);
            } catch (Exception ex) {
                GlobalFunctions.ShowExceptionMessage(ex);
            }
        }
    }
}
