/*
 * Zooms the active document's view onto an entity, an extents box or a window. Most paths send a
 * "_.ZOOM _W" command string, after converting WCS corners into the current UCS. Zoom and
 * ZoomExtents instead set the view record directly, transforming the extents into display
 * coordinates first.
 */
using Bricscad.ApplicationServices;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using System.Globalization;
using System;

namespace DRALAVIK.BricsCAD.Plugin
{
    public static class ZoomExtensions
    {
        /// <summary>
        /// Used together in ZoomTo to pad the zoom box by 100 drawing units around the entity.
        /// </summary>
        private static Vector3d expant1 = new Vector3d(100, 100, 100);
        private static Vector3d expant2 = new Vector3d(-100, -100, -100);
        
        public static void ZoomToEntity(Entity ent)
        {
            // Unlike ZoomTo, this zooms to the exact extents without padding.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Bricscad.EditorInput.Editor ed = doc.Editor;
            Extents3d ext = ent.GeometricExtents;
            ext.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
            ZoomWin3(ed, ext.MinPoint, ext.MaxPoint);
        }

        public static void ZoomTo(this Entity entity)
        {
            Extents3d extents = entity.GeometricExtents;
            ZoomTo(extents);
        }

        public static void ZoomTo(this Extents3d extents)
        {
            if (extents.Equals(null)) return;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Bricscad.EditorInput.Editor ed = doc.Editor;
            extents.ExpandBy(expant1);
            extents.ExpandBy(expant2);
            // Command points are read in the current UCS, so the WCS extents are mapped through
            // the inverse UCS matrix.
            extents.TransformBy(ed.CurrentUserCoordinateSystem.Inverse());
            ZoomWin3(ed, extents.MinPoint, extents.MaxPoint);
        }

        public static void ZoomWindow(Point3d min, Point3d max)
        {
            Document doc = Bricscad.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Bricscad.EditorInput.Editor ed = doc.Editor;
            ZoomWin3(ed, min, max);
        }

        private static void ZoomWin3(Bricscad.EditorInput.Editor ed, Point3d min, Point3d max)
        {
            // Invariant culture keeps '.' as the decimal point, so commas only separate the
            // coordinates; Substring drops the surrounding parentheses.
            string minstr = min.ToString(NumberFormatInfo.InvariantInfo).Substring(1, min.ToString().Length - 2);
            string maxstr = max.ToString(NumberFormatInfo.InvariantInfo).Substring(1, max.ToString().Length - 2);

            // The trailing space ends the last input, so the command completes.
            string str = "_.ZOOM _W " + minstr + " " + maxstr + " ";
            try
			{
				ed.Document.SendStringToExecute(str, false, false, false);
			}
			catch (System.Exception e)
			{
				GlobalFunctions.ShowExceptionMessage("Can not zoom to support!", e);
			}
		}

		public static void Zoom(this Bricscad.EditorInput.Editor ed, Teigha.DatabaseServices.Extents3d ext)
		{
			if (ed == null)
				throw new ArgumentNullException("ed");

			using (Teigha.DatabaseServices.ViewTableRecord view = ed.GetCurrentView())
			{
				Teigha.Geometry.Matrix3d matWCS2DCS;
				// Builds the WCS-to-display matrix from the view direction, the target shifted to
				// the origin, and the view twist.
				matWCS2DCS = Teigha.Geometry.Matrix3d.WorldToPlane(view.ViewDirection);
				matWCS2DCS = matWCS2DCS * Teigha.Geometry.Matrix3d.Displacement(Teigha.Geometry.Point3d.Origin - view.Target);
				matWCS2DCS = matWCS2DCS * Teigha.Geometry.Matrix3d.Rotation(view.ViewTwist, view.ViewDirection, view.Target);
				ext.TransformBy(matWCS2DCS);           
				// For example, display extents from (0,0) to (10,4) give a width of 10, a height
				// of 4 and a center of (5,2).
				view.Width = (ext.MaxPoint.X - ext.MinPoint.X);
				view.Height = (ext.MaxPoint.Y - ext.MinPoint.Y);
				view.CenterPoint = new Teigha.Geometry.Point2d(
								   ((ext.MaxPoint.X + ext.MinPoint.X) / 2.0),
								   ((ext.MaxPoint.Y + ext.MinPoint.Y) / 2.0));
				ed.SetCurrentView(view);
			}
		}

		public static void ZoomExtents(this Bricscad.EditorInput.Editor ed)
		{
			Teigha.DatabaseServices.Database db = ed.Document.Database;
			db.UpdateExt(false);
			Teigha.DatabaseServices.Extents3d ext;

			// CVPORT 1 means paper space is active, so the paper space extents are used.
			if ((short)Bricscad.ApplicationServices.Application.GetSystemVariable("cvport") == 1)
				ext = new Teigha.DatabaseServices.Extents3d(db.Pextmin, db.Pextmax);
			else
				ext = new Teigha.DatabaseServices.Extents3d(db.Extmin, db.Extmax);
			Zoom(ed, ext);
		}

		
	}
}
