/*
 * Turns primitive descriptions (boxes, cones, spheres, pyramids, tori, extrusions and revolutions)
 * into MicroStation solid elements in the active model. Each primitive method checks its data and
 * either returns a skipped Solid with no element through SkipPrimitive, or builds a Bentley solid
 * primitive, converts it to an element, places it locally and passes it through NewSolid. NewSolid
 * applies WorldTransform, scaled from millimetres to UORs, so every placed element ends up in
 * world units. A Solid given to InsertPart gets its level set and is handed to subscribers of
 * NewSolid3d. Extrusion outlines are assembled from vertices whose fillets become arcs, joined by
 * straight lines.
 */
using DRALAVIK.MicroStation.AddIn.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;
using ArcSegment = Dravarix.Habitus.Geometry.Curves.ArcSegment;
using PositionWithFillet = Dravarix.Habitus.Geometry.Curves.PositionWithFillet;
using Arc = Dravarix.Habitus.Geometry.Arc;
using Point2D = Dravarix.Habitus.Geometry.Point2D;
using Element = Bentley.DgnPlatformNET.Elements.Element;
using System.Windows.Media.Media3D;
using Anchor = Dravarix.Habitus.Geometry.Anchor;

namespace DRALAVIK.MicroStation.AddIn
{
    class MicroStationBuilder
    {
        /// <summary>
        /// Matrix3D is a struct, so the anchor constructor appends to this field directly;
        /// appending through the property would change only a returned copy.
        /// </summary>
        private Matrix3D worldTransform;

        public Matrix3D WorldTransform
        {
            get { return worldTransform; }
            set { worldTransform = value; }
        }

        public delegate void EventNewSolid3d(Solid solid);

        /// <summary>
        /// This event is raised when a new part is to be added to the database.
        /// </summary>
        public event EventNewSolid3d NewSolid3d = null;

        public MicroStationBuilder()
        {
            WorldTransform = Matrix3D.Identity;
        }

        public  MicroStationBuilder(MicroStationBuilder other)
        {
            // The matrix is copied by value, so later appends on this builder leave the other
            // builder's transform unchanged.
            WorldTransform = other.WorldTransform;
        }

        public MicroStationBuilder(MicroStationBuilder other, Anchor localAnchor)
            : this(other)
        {
            // Combines the inherited world matrix with the anchor's matrix in place, so primitives
            // built by this builder are placed relative to the anchor.
            worldTransform.Append(localAnchor.Matrix);
        }

        public void InsertPart(Solid solid)
        {
            Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
            try
            {
                // A null solid only produces a message-center warning; nothing is raised.
                if (solid != null) // solid can be null if there is no geometry
                {
                    // The level is set only when a support level is configured. If setting it
                    // fails, the error is logged and the solid is still passed on.
                    if (!string.IsNullOrEmpty(PluginSettings.Instance.SupportLevel))
                    {
                        try
                        {
                            solid.element.SetLevel(PluginSettings.Instance.SupportLevel);
                        }
                        catch (Exception ex)
                        {
                            GlobalFunctions.LogAndPrint("Layer of part can't be set!");
                            GlobalFunctions.LogAndPrint(ex);
                        }
                    }

                    // With no subscribers the solid is dropped silently.
                    NewSolid3d?.Invoke(solid);
                }
                else
                {
                    GlobalFunctions.AddMessageCenterWarnMsg(Properties.Resources.No_geometry_elements_return_from_part_function ?? "");
                }
            }
            catch (Exception ex)
            {
                // Any other failure is shown to the user instead of being thrown to the caller.
                GlobalFunctions.ShowExceptionMessage(ex);
            }
        }

        /// <summary>
        /// Works on a copy of WorldTransform, so the millimetre-to-UOR scale never accumulates in
        /// the stored matrix. A null graphic is passed through untransformed, which is how skipped
        /// primitives get a Solid with no element.
        /// </summary>
        private Solid NewSolid(string type, Element graphic)
        {
            var transform = WorldTransform;
            transform.Scale(global::UnitConverter.Millimeter2UorsVector);

            if (graphic != null)
                graphic.ApplyTransform(new TransformInfo(transform.ToDTransform3d()));

            return new Solid(type, nameof(MicroStationBuilder), graphic);
        }

        /// <summary>
        /// Returns a Solid whose type reads, for example, "skipped Cuboid" and whose element is
        /// null.
        /// </summary>
        private Solid SkipPrimitive(string what, string reason)
        {
            GlobalFunctions.LogAndPrint($"Skipping {what}, reason: {reason}");
            Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + $" Skipping {what}, reason: {reason}");
            GlobalFunctions.LogAndPrint($"Skipping {what}, reason: {reason}");
            return NewSolid("skipped " + what, null);
        }

        /// <summary>
        /// Skips primitives without volume, then builds an axis-aligned box.
        /// </summary>
        internal Solid Cuboid(Dravarix.Habitus.Model.Primitives.CuboidData data)
        {
            if (!data.HasVolume) return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "no volume");

            // Moves from the center to the minimum corner. For example, center (0,0,0) with
            // lengths 10, 20 and 30 gives a base corner of (-5,-10,-15) and a top corner of
            // (-5,-10,15).
            var values1 = data.Center.ToDPoint3d();
            values1.X -= data.XLength / 2;
            values1.Y -= data.YLength / 2;
            values1.Z -= data.ZLength / 2;

            var values2 = values1;
            values2.Z += data.ZLength;

            DVector3d vX = DVector3d.UnitX;
            DVector3d vY = DVector3d.UnitY;

            // The same X and Y lengths are given for base and top, so the box is a straight prism
            // along Z.
            DgnBox box = new DgnBox(values1, values2, vX, vY, data.XLength, data.YLength, data.XLength, data.YLength, true);
            Element graphic = DraftingElementSchema.ToElement(Session.Instance.GetActiveDgnModel(), box, null);

            return NewSolid(System.Reflection.MethodBase.GetCurrentMethod().Name, graphic);
        }

        internal Solid Cylinder(Dravarix.Habitus.Model.Primitives.CylinderData data)
        {
            if (!data.HasVolume) return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "no volume");

            var values1 = data.BottomCenter.ToDPoint3d();
            var values2 = data.TopCenter.ToDPoint3d();
            // Half of data.Diameter is passed as both end radii, which makes the cone a cylinder.
            double diameter = data.Diameter / 2;
            DgnCone cone = new DgnCone(values1, values2, diameter, diameter, true);
            Element graphic = DraftingElementSchema.ToElement(Session.Instance.GetActiveDgnModel(), cone, null);
            return NewSolid(MethodBase.GetCurrentMethod().Name, graphic);
        }

        internal Solid Dish(Dravarix.Habitus.Model.Primitives.DishData data)
        {
            if (!data.HasVolume) return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "no volume");

            var values1 = data.BottomCenter.ToDPoint3d();
            DVector3d values2 = DVector3d.UnitX;
            DVector3d values3 = DVector3d.UnitZ;
            double diameter = data.Diameter / 2;
            // The second radius equals the first for a sphere segment; otherwise it is
            // data.Height.
            double diameter2 = data.IsShpereSegment ? diameter : data.Height;

            DgnSphere sphere = new DgnSphere(values1, values2, values3, diameter, diameter2, Angle.FromDegrees(0), Angle.FromDegrees(180), true);
            Element graphic = DraftingElementSchema.ToElement(Session.Instance.GetActiveDgnModel(), sphere, null);
            return NewSolid(MethodBase.GetCurrentMethod().Name, graphic);
        }

        /// <summary>
        /// Builds the pyramid locally with its base centered on the origin, then rotates it by
        /// Orientation and moves it to BottomCenter. If an exception occurs before the element is
        /// created, graphic stays null, and the returned Solid has no element.
        /// </summary>
        internal Solid Pyramid(Dravarix.Habitus.Model.Primitives.PyramidData data)
        {
            Element graphic = null;

            try
            {
                if (!data.HasVolume) return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "no volume");

                // A NaN length means the vector has NaN components, and such a vector cannot be
                // used for placement.
                if (double.IsNaN(data.Up.Length))
                    return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "invalid Up vector");

                if (double.IsNaN(data.BAxis.Length))
                    return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "invalid BAxis vector");

                if (double.IsNaN(data.CAxis.Length))
                    return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "invalid CAxis vector");

                var activeModel = Session.Instance.GetActiveDgnModel();

                double halfBWidth = data.BottomBWidth / 2;
                double halfCWidth = data.BottomCWidth / 2;

                double topHalfBWidth = data.TopBWidth / 2;
                double topHalfCWidth = data.TopCWidth / 2;

                // The base corner and the top corner are offset by half their own widths, so both
                // faces are centered on the Z axis. For example, bottom widths 4 and 6, top widths
                // 2 and 2, and height 5 give corners (-2,-3,0) and (-1,-1,5).
                DPoint3d boxStart = new DPoint3d(-halfBWidth, -halfCWidth, 0);
                DPoint3d boxEnd = new DPoint3d(-topHalfBWidth, -topHalfCWidth, data.Height);

                DVector3d vX = DVector3d.UnitX;
                DVector3d vY = DVector3d.UnitY;
                var box = SolidPrimitive.CreateDgnBox(new DgnBoxDetail(boxStart, boxEnd, vX, vY, data.BottomBWidth, data.BottomCWidth, data.TopBWidth, data.TopCWidth, true));
                graphic = DraftingElementSchema.ToElement(activeModel, box, null);

                // The orientation is applied while the element still sits at the origin, so the
                // move to BottomCenter is not rotated.
                graphic.TransformBy(data.Orientation);
                graphic.Move(data.BottomCenter);
            }
            catch (Exception ex)
            {
                GlobalFunctions.ShowExceptionMessage(ex);
            }

            return NewSolid(MethodBase.GetCurrentMethod().Name, graphic);
        }

        internal Solid Snout(Dravarix.Habitus.Model.Primitives.SnoutData data)
        {
            if (!data.HasVolume) return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "no volume");

            var values1 = data.BottomCenter.ToDPoint3d();
            var values2 = data.TopCenter.ToDPoint3d();

            // Each cone radius is half of the matching diameter, so the two ends can differ.
            double bottomDiameter = data.BottomDiameter / 2;
            double topDiameter = data.TopDiameter / 2;
            DgnCone cone = new DgnCone(values1, values2, bottomDiameter, topDiameter, true);
            Element graphic = DraftingElementSchema.ToElement(Session.Instance.GetActiveDgnModel(), cone, null);
            return NewSolid(MethodBase.GetCurrentMethod().Name, graphic);
        }

        // used in RectangularTorus and CircularTorus
        private Solid Torus(DgnModel oModel, CurveVector CurvePrimitiveCollection, Arc arc)
        {
            // Create an axis.
            DRay3d axis = new DRay3d(DPoint3d.Zero, DPoint3d.FromXYZ(0, 1, 0));

            // Create the sweep angle from the arc.
            Angle sweepangle = Angle.FromRadians(arc.AngleRadians);

            // Create a swept solid.
            SolidPrimitive swp = SolidPrimitive.CreateDgnRotationalSweep(new DgnRotationalSweepDetail(CurvePrimitiveCollection, axis, sweepangle, true));

            // Identity defaults for the frames that TryOrthogonalFrameFromOriginAndXZVectors fills
            // in.
            DTransform3d transform1 = DTransform3d.Identity;
            DTransform3d transform2 = DTransform3d.Identity;

            // The anchor position becomes the origin, Orientation.X gives the x direction and
            // Orientation.Y gives the z direction of the frame.
            DTransform3d.TryOrthogonalFrameFromOriginAndXZVectors(arc.Anchor.Position.ToDPoint3d()
                , arc.Anchor.Orientation.X.ToVector3d()
                , arc.Anchor.Orientation.Y.ToVector3d()
                , out transform1
                , out transform2);

            // Put it into an element.
            Element graphic = DraftingElementSchema.ToElement(oModel, swp, null);

            // The profile is swept about the local Y axis by the arc angle; this frame then places
            // the swept solid at the arc's anchor.
            graphic.ApplyTransform(new TransformInfo(transform1));

            return NewSolid(MethodBase.GetCurrentMethod().Name, graphic);
        }
        /// <summary>
        /// Sweeps a rectangular cross-section about the Y axis to make a torus with a rectangular
        /// section.
        /// </summary>
        internal Solid RectangularTorus(Dravarix.Habitus.Model.Primitives.RectangularTorusData data)
        {
            if (!data.HasVolume) return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "no volume");

            // The rectangle lies in the YZ plane. For example, Radius 100, Diameter 20 and Height
            // 10 give y from -5 to 5 and z from 90 to 110, which is its distance from the sweep
            // axis.
            var p1 = new DPoint3d(0, -(0.5 * data.Height), data.Arc.Radius - (0.5 * data.Diameter));
            var p2 = new DPoint3d(0, -(0.5 * data.Height), data.Arc.Radius + (0.5 * data.Diameter));
            var p3 = new DPoint3d(0, 0.5 * data.Height, data.Arc.Radius - (0.5 * data.Diameter));
            var p4 = new DPoint3d(0, 0.5 * data.Height, data.Arc.Radius + (0.5 * data.Diameter));
            // p4 comes before p3 so the outline runs around the rectangle without crossing itself,
            // and p1 is repeated to close it.
            DPoint3d[] points = { p1, p2, p4, p3, p1 };

            // Create a line element and get its curve vector.
            DgnModel oModel = Session.Instance.GetActiveDgnModel();
            // The shape and its curve vector are disposed only after Torus has built the element
            // from them.
            using (ShapeElement oEl = new ShapeElement(oModel, null, points))
            using (CurveVector CurvePrimitiveCollection = oEl.GetCurveVector())
                return Torus(oModel, CurvePrimitiveCollection, data.Arc);
        }

        /// <summary>
        /// Sweeps a circular cross-section about the Y axis to make a circular torus.
        /// </summary>
        internal Solid CircularTorus(Dravarix.Habitus.Model.Primitives.CircularTorusData data)
        {
            if (!data.HasVolume) return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "no volume");

            // Create a circle element and get its curve vector.
            DgnModel oModel = Session.Instance.GetActiveDgnModel();
            // The circle has a radius of half the Diameter and is centered at a distance of Radius
            // from the origin.
            DEllipse3d ellipse = DEllipse3d.FromCenterRadiusXY(DPoint3d.FromXYZ(data.Arc.Radius, 0, 0), data.Diameter / 2);

            using (EllipseElement oEl = new EllipseElement(oModel, null, ellipse))
            {
                // Set the orientation.
                oEl.ApplyTransform(new TransformInfo(new DTransform3d(0, 0, -1, 0, 1, 0, 1, 0, 0)));
                // The curve vector is taken after the reorientation, so the sweep in Torus uses
                // the rotated circle.
                using (CurveVector CurvePrimitiveCollection = oEl.GetCurveVector())
                    return Torus(oModel, CurvePrimitiveCollection, data.Arc);
            }
        }

        #region Extrusion and his Path
        /* Extrudes the closed outline of the vertices by the height;
         * fillets are turned into arcs via AddPath */
        internal Solid Extrusion(Dravarix.Habitus.Model.Primitives.ExtrusionData data)
        {
            // Extrudes the outline along local +Z, then places it through the anchor.
            if (!data.HasVolume)
            {
                return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "no volume");
            }
            // All is true for an empty vertex list, so an empty outline is skipped here as well.
            if (data.Vertices.All(v => v.FilletRadius == 0 && v.X == 0 && v.Y == 0))
            {
                return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "all vertices are 0");
            }

            // AddPath needs at least two vertices, because it reads the second and the last
            // entries directly.
            DgnModel activeModel = Session.Instance.GetActiveDgnModel();

            CurveVector path;
            using (var complexShape = new ComplexShapeElement(activeModel, null))
            {
                AddPath(complexShape, activeModel, data.Vertices);
                // Components must be completed before the shape's curve vector is read.
                complexShape.AddComponentComplete();

                // The curve vector is taken while the shape is still alive, before the using block
                // disposes it.
                path = complexShape.GetCurveVector();
            }

            var extrusion = SolidPrimitive.CreateDgnExtrusion(new DgnExtrusionDetail(path, DVector3d.FromXYZ(0, 0, data.Height), true));
            var graphic = DraftingElementSchema.ToElement(activeModel, extrusion, null);

            var anchor = data.Anchor;
            // The anchor position is replaced by LocalOrigin mapped to global coordinates, while
            // the orientation stays the same.
            anchor = new Anchor(anchor.LocalToGlobal(data.LocalOrigin), anchor.Orientation);

            graphic.TransformBy(anchor.Orientation);
            graphic.Move(anchor.Position);

            return NewSolid(MethodBase.GetCurrentMethod().Name, graphic);
        }

        /// <summary>
        /// Adds one corner: a sharp point when the radius is zero, otherwise a fillet arc. If no
        /// fillet can be formed, the plain point is used instead, so every vertex adds exactly one
        /// entry.
        /// </summary>
        private void AddFillet(List<object> objects, Point2D left, Point2D mid, Point2D right, double radius)
        {
            if (!radius.IsZero())
            {
                var arm1 = left - mid;
                var arm2 = right - mid;
                var fillet = ArcSegment.TryFromFillet(ref mid, ref arm1, ref arm2, radius);
                objects.Add(fillet != null ? (object)fillet : mid);
            }
            else
            {
                objects.Add(mid);
            }
        }

        /// <summary>
        /// Walks the vertices as a closed ring. The first vertex uses the last and the second as
        /// neighbours, and the last uses the one before it and the first. Four vertices give four
        /// entries, in order.
        /// </summary>
        private void AddPath(ComplexShapeElement complexShape, DgnModel activeModel, IList<PositionWithFillet> vertices)
        {
            var points = new List<object>();

            AddFillet(points, vertices[vertices.Count - 1].Position, vertices[0].Position, vertices[1].Position, vertices[0].FilletRadius);
            int num = vertices.Count;
            for (int index = 1; index < num - 1; ++index)
                AddFillet(points, vertices[index - 1].Position, vertices[index].Position, vertices[index + 1].Position, vertices[index].FilletRadius);
            AddFillet(points, vertices[num - 2].Position, vertices[num - 1].Position, vertices[0].Position, vertices[num - 1].FilletRadius);

            // Each entry emits its arc, if any, and then a line from its end to the start of the
            // next entry. The modulo wraps the last entry back to the first, which closes the
            // outline.
            for (int i = 0; i < points.Count; i++)
            {
                var from = i;
                var to = (i + 1) % points.Count;

                var obj = points[from];
                if (obj is ArcSegment arc)
                {
                    AddArc(complexShape, activeModel, arc);
                }

                AddConnectionLine(complexShape, activeModel, points[from], points[to]);
            }
        }

        private double AngleIn0To360(double angleIn)
        {
            // The C# remainder keeps the sign of the dividend, so a negative rest is lifted by 360.
            // For example, -30 becomes 330 and 390 becomes 30.
            angleIn %= 360.0;
            return angleIn < 0 ? angleIn + 360.0 : angleIn;
        }

        private void AddArc(ComplexShapeElement complexShape, DgnModel activeModel, ArcSegment arc)
        {
            var startAngle = AngleIn0To360(arc.StartAngle);
            // The difference of the ends is reduced too. A fillet arc is shorter than a half
            // circle, so a reduced sweep above 180 runs clockwise. For example, a start of 350 and
            // an end of 10 give 20, and a start of 10 and an end of 350 give -20.
            var sweepAngle = AngleIn0To360(arc.EndAngle - startAngle);
            if (sweepAngle > 180) sweepAngle -= 360;

            // The circle lies in the XY plane at the arc's center; start and sweep then cut it
            // down to the fillet arc.
            var dArc = DEllipse3d.FromCenterRadiusXY(arc.Center.ToDPoint3d(), arc.Radius);
            dArc.StartAngle = Angle.FromDegrees(startAngle);
            dArc.SweepAngle = Angle.FromDegrees(sweepAngle);

            complexShape.AddComponentElement(new ArcElement(activeModel, null, dArc));
        }

        private void AddConnectionLine(ComplexShapeElement complexShape, DgnModel activeModel, object from, object to)
        {
            var start = EndOf(from);
            var end = StartOf(to);
            // Exact equality skips zero-length lines, such as when consecutive fillet arcs touch
            // or two points coincide.
            if (Point2D.Equals(start, end))
                return;

            complexShape.AddComponentElement(new LineElement(activeModel, null, new DSegment3d(start.ToDPoint3d(), end.ToDPoint3d())));
        }

        /// <summary>
        /// A plain point is both start and end. The list built by AddFillet holds only points and
        /// arcs, so the exception is reached only for other objects.
        /// </summary>
        private Point2D StartOf(object obj)
        {
            if (obj is Point2D point)
            {
                return point;
            }

            if (obj is ArcSegment arc)
            {
                return arc.Start;
            }

            throw new ArgumentException($"{obj} has not a starting point");
        }

        private Point2D EndOf(object obj)
        {
            if (obj is Point2D point)
            {
                return point;
            }

            if (obj is ArcSegment arc)
            {
                return arc.End;
            }

            throw new ArgumentException($"{obj} has not a ending point");
        }

        #endregion

        /// <summary>
        /// Revolves a profile drawn in the XY plane through data.Angle degrees about the X axis
        /// through the origin.
        /// </summary>
        internal Solid Revolution(Dravarix.Habitus.Model.Primitives.RevolutionData data)
        {
            if (!data.HasVolume) return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "no volume");

            DgnModel activeModel = Session.Instance.GetActiveDgnModel();

            CurveVector curveVector;
            // The 2D vertices are placed at z = 0, in the plane that contains the rotation axis.
            var Vertices = data.Vertices.Select(v => new DPoint3d { X = v.X, Y = v.Y, Z = 0 }).ToArray();
            using (ShapeElement oEl = new ShapeElement(activeModel, null, Vertices))
            {
                curveVector = oEl.GetCurveVector();
            }
            DRay3d DRa = DRay3d.FromOriginAndDirection(DPoint3d.Zero, DVector3d.UnitX);

            Angle swAngle = Angle.FromDegrees(data.Angle);

            SolidPrimitive swept = SolidPrimitive.CreateDgnRotationalSweep(new DgnRotationalSweepDetail(curveVector, DRa, swAngle, true));
            var graphic = DraftingElementSchema.ToElement(activeModel, swept, null);
            // As in Pyramid and Extrusion, the orientation comes before the move, so data.Origin
            // is not rotated.
            graphic.TransformBy(data.Orientation);
            graphic.Move(data.Origin);

            return NewSolid(MethodBase.GetCurrentMethod().Name, graphic);
        }
    }
}
