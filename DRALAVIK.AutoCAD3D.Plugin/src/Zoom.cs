using System;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;

namespace DRALAVIK.AutoCAD.Plugin
{
    public static class ZoomExtensions
    {
        // Zoom to the passed in entity
        public static void ZoomToEntity(Entity ent)
        {
            // Get the current document and database
            Autodesk.AutoCAD.ApplicationServices.Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            Database acCurDb = acDoc.Database;

            // Get the current document editor
            Autodesk.AutoCAD.EditorInput.Editor acEd = acDoc.Editor;

            // Get entity Extents
            Extents3d extents = ent.GeometricExtents;

            // Convert entity extents to the current UCS.
            extents.TransformBy(acEd.CurrentUserCoordinateSystem.Inverse());

            // Zoom entity
            ZoomWin3(acEd, extents.MinPoint, extents.MaxPoint);
        }

        /// <summary>
        /// Together these grow the box by 100 drawing units on each side of every axis. For
        /// example, (0,0,0)-(10,10,10) becomes (-100,-100,-100)-(110,110,110).
        /// </summary>
        static readonly Autodesk.AutoCAD.Geometry.Vector3d expant1 = new Vector3d(100, 100, 100);
        static readonly Autodesk.AutoCAD.Geometry.Vector3d expant2 = new Vector3d(-100, -100, -100);

        public static void ZoomTo(this Entity entity)
        {
            ZoomTo(entity.GeometricExtents);
        }

        /// <summary>
        /// The extents are given in WCS. Like ZoomToEntity, they are converted to the current UCS before zooming.
        /// </summary>
        public static void ZoomTo(this Extents3d extents)
        {
            if (extents.Equals(null))
            {
                return;
            }

            // Get the current document and database
            Autodesk.AutoCAD.ApplicationServices.DocumentCollection docCol = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            Autodesk.AutoCAD.ApplicationServices.Document acDoc = docCol.MdiActiveDocument;
            Database acCurDb = acDoc.Database;

            // Get the current document editor
            Autodesk.AutoCAD.EditorInput.Editor ed = acDoc.Editor;

            // Extents3d is a struct, so the expansion changes only this local copy.
            extents.ExpandBy(expant1);
            extents.ExpandBy(expant2);

            // Convert the extents to the current UCS.
            extents.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
            ZoomWin3(ed, extents.MinPoint, extents.MaxPoint);
        }

        public static void ZoomWindow(Point3d min, Point3d max)
        {
            ZoomWin3(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor, min, max);
        }

        // Helper method to zoom the AutoCAD WCS screen viewport to the passed in coords
        private static void ZoomWin3(Autodesk.AutoCAD.EditorInput.Editor ed, Point3d min, Point3d max)
        {
            // Invariant culture keeps '.' as the decimal separator, which the command line parses.
            // Point3d.ToString gives "(x,y,z)", and Substring strips the parentheses.
            System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
            // Convert the window coords into a WCS point string
            string strmin = min.ToString(ci).Substring(1, min.ToString().Length - 2);
            string strmax = max.ToString(ci).Substring(1, max.ToString().Length - 2);

            // Send the zoom command to the AutoCAD command line
            string strCmd = "_.ZOOM _W " +
                           strmin + " " +
                           strmax + " ";

            // Zoom the drawing window to the defined coordinates
            try
            {
                // The command string is queued and runs only after the current command ends, so
                // the view has not changed when this returns. The trailing space acts as Enter.
                ed.Document.SendStringToExecute(strCmd, false, false, false);
            }
            catch (System.Exception ex)
            {
                GlobalFunctions.ShowExceptionMessage("Can not zoom to support!", ex);
            }
        }




    }
}
