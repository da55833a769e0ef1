/*
 * Turns primitive shape data (box, cylinder, dish, pyramid, cone frustum, tori, profile extrusion)
 * into MicroStation solid elements through the COM interop API and wraps each in a Solid labelled
 * with the building method's name. Each primitive method first checks HasVolume and returns a
 * "skipped" Solid with no element when it is false. Otherwise it builds the element around the
 * local origin, applies the data's orientation, then translates it into place. Callers hand
 * finished batches to InsertPart, which passes them to NewSolid subscribers. Builders made from
 * another builder compose their anchor with the parent's WorldAnchor.
 */
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Geometry.Curves;
using Dravarix.Habitus.Model.Primitives;
using DRALAVIK.MicroStation.Painter.Extensions;
using DRALAVIK.Support.Interface;
using DRALAVIK.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Media3D;
using Bentley.Interop.MicroStationDGN;
using BCOM = Bentley.Interop.MicroStationDGN;

namespace DRALAVIK.MicroStation.Painter
{
    public class Builder
    {
        /// <summary>
        /// Shared defaults that make up the identity frame used when the public constructor
        /// receives no anchor.
        /// </summary>
        private static Point3D Origin = new Point3D(0, 0, 0);
        private static Vector3D AxisX = new Vector3D(1, 0, 0);
        private static Vector3D AxisY = new Vector3D(0, 1, 0);
        /// <summary>
        /// Placement frame of this builder; the internal constructors derive a child's frame from
        /// it with LocalToGlobal.
        /// </summary>
        public Anchor WorldAnchor { get; set; }

        /// <summary>
        /// Signature for batch notifications; a handler receives every solid of one part together.
        /// </summary>
        public delegate void EventNewSolid(IEnumerable<Solid> solids);

        /// <summary>
        /// Raised only from InsertPart; builders created with the copy constructors start with no
        /// subscribers, because handlers are not copied across.
        /// </summary>
        public event EventNewSolid NewSolid;

        public Builder(Anchor anchor)
        {
            // A null anchor falls back to the world origin with X and Y as the first two axes,
            // giving an identity placement.
            WorldAnchor = anchor ?? new Anchor(Origin, Orientation.FromXAndAdjustedY(AxisX, AxisY));
        }

        internal Builder(Builder other)
        {
            WorldAnchor = other.WorldAnchor;
        }

        internal Builder(Builder other, Anchor localAnchor)
            : this(other)
        {
            // The local anchor is read relative to the parent's frame, so nesting builders
            // accumulates placements from the outermost frame inward.
            WorldAnchor = WorldAnchor.LocalToGlobal(localAnchor);
        }

        /// <summary>
        /// An exception from a handler is logged and not passed to the caller; handlers after the
        /// failing one in the invocation list are not called.
        /// </summary>
        internal void InsertPart(IEnumerable<Solid> solids)
        {
            try
            {
                NewSolid?.Invoke(solids);
            }
            catch (Exception e)
            {
                Logger.ShowExceptionMessage(e);
            }
        }

        /// <summary>
        /// Example: Math.PI / 2 gives 90; used because CreateTorus takes its sweep in degrees.
        /// </summary>
        private double Degrees(double radians) => radians * 180 / Math.PI;

        private double Radians(double degrees) => degrees / 180 * Math.PI;

        /// <summary>
        /// The type label is usually the calling method's name, and the source is always "Builder".
        /// </summary>
        private Solid CreateSolid(string type, Element graphic, object sourceData = null) =>
            new(type, nameof(Builder), graphic, sourceData);

        /// <summary>
        /// Produces a Solid labelled "skipped " plus the method name (for example "skipped Cuboid")
        /// with a null element, so callers still receive one Solid per request.
        /// </summary>
        private Solid SkipPrimitive(string what, string reason) => CreateSolid("skipped " + what, null);

        public Solid Cuboid(CuboidData data)
        {
            // GetCurrentMethod().Name yields the method's own name, here "Cuboid", and this
            // becomes the Solid's type label.
            if (!data.HasVolume) return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "no volume");

            // The slab is moved by the centre coordinates, so the code treats a new slab as
            // centred on the origin.
            var g = BentleyInteropClasses.ComApp.SmartSolid.CreateSlab(null, data.XLength, data.YLength, data.ZLength);
            Transform.Move(g, data.Center);
            return CreateSolid(MethodBase.GetCurrentMethod().Name, g);
        }

        public Solid Cylinder(CylinderData data)
        {
            if (!data.HasVolume) return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "no volume");

            var r = data.Diameter / 2.0;
            var g = BentleyInteropClasses.ComApp.SmartSolid.CreateCylinder(null, r, data.Height);
            // Raising the cylinder by half its height puts its base, not its middle, at the local
            // origin, so the next transform places BottomCenter correctly.
            Transform.Move(g, 0, 0, data.Height / 2);
            // Orientation is applied about the origin before the move to BottomCenter, so the
            // rotation does not swing the translation.
            Transform.TransformBy(g, data.Orientation, data.BottomCenter);
            return CreateSolid(MethodBase.GetCurrentMethod().Name, g, data);
        }

        /// <summary>
        /// Builds a quarter-ellipse profile in the YZ plane and revolves it a full turn about Z,
        /// giving a dome with base radius Diameter/2 and height Height.
        /// </summary>
        internal Solid Dish(DishData data)
        {
            if (!data.HasVolume) return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "no volume");

            var p1 = new BCOM.Point3d { X = 0, Y = 0, Z = 0 };
            var p2 = new BCOM.Point3d { X = 0, Y = data.Diameter / 2, Z = 0 };
            var r = data.Diameter / 2;
            var h = data.Height;
            // Ten steps give eleven profile points at 9-degree intervals, from (0, r, 0) at loop 0
            // to (0, ~0, h) at loop 10.
            var nsteps = 10;
            var l = new List<BCOM.Point3d>();
            for (var loop = 0; loop <= nsteps; loop++)
            {
                // Example with r = 1, h = 0.5 at loop 5: q = π/4, Y ≈ 0.707, Z ≈ 0.354.
                var q = Math.PI / 2 / nsteps * loop;
                var x = r * Math.Cos(q);
                var z = h * Math.Sin(q);
                l.Add(new BCOM.Point3d { X = 0, Y = x, Z = z });
            }

            var curveCircular = BentleyInteropClasses.ComApp.CreateCurveElement1(null, l.ToArray());
            // The base segment runs from the axis to the rim, so both profile ends touch the Z
            // axis and the revolved surface closes at the top and centre.
            var curveCutLine = BentleyInteropClasses.ComApp.CreateLineElement2(null, p1, p2);
            // Grouping the curve and the line into a single cell lets them be passed to
            // RevolveProfile as one profile.
            var graphic_p =
                BentleyInteropClasses.ComApp.CreateCellElement1("dish-contour", new Element[]
                        { curveCutLine, curveCircular }, p1, false);
            var g = BentleyInteropClasses.ComApp.SmartSolid.RevolveProfile(graphic_p, p1, Vector3d.ZAxis, 2 * Math.PI, 0) as SmartSolidElement;
            // Capping turns the revolved surface into a closed solid before it is positioned.
            g.CapSurface();
            // Rotation first, then translation by BottomCenter; swapping them would rotate the
            // offset as well.
            var w = Transform.ToTransform3d(data.Orientation);
            g.Transform(ref w);
            Transform.Move(g, data.BottomCenter);

            return CreateSolid(MethodBase.GetCurrentMethod().Name, g);
        }

        /// <summary>
        /// Builds a five-point closed outline from four face corners, snaps two opposite edges to a
        /// shared coordinate, and extrudes the filled shape by ExtrusionThickness to make a cutting
        /// block.
        /// </summary>
        private static Element CreateCuboid(BCOM.Point3d TopLeft, BCOM.Point3d BottomLeft, BCOM.Point3d BottomRight, BCOM.Point3d TopRight, double ExtrusionThickness)
        {
            // create closed point array
            var P = new[] { TopLeft, BottomLeft, BottomRight, TopRight, TopLeft };
            // straighten out lines
            if (P[0].X == P[3].X)
            {
                // If TopLeft and TopRight share X, the left and right edges are snapped to one Y
                // each. When P0 is below P1 the first pair takes the smaller Y and the second pair
                // the larger; otherwise the reverse. Example: P0.Y = -3, P1.Y = -2 gives -3 for
                // both, and P2.Y = 2, P3.Y = 3 gives 3.
                if (P[0].Y < P[1].Y)
                {
                    P[0].Y = P[1].Y = Math.Min(P[0].Y, P[1].Y);
                    P[2].Y = P[3].Y = Math.Max(P[2].Y, P[3].Y);
                }
                else
                {
                    P[0].Y = P[1].Y = Math.Max(P[0].Y, P[1].Y);
                    P[2].Y = P[3].Y = Math.Min(P[2].Y, P[3].Y);
                }
            }
            else
            {
                // Same snapping in X for faces whose top corners differ in X, such as the
                // pyramid's ±Y sides.
                if (P[0].X < P[1].X)
                {
                    P[0].X = P[1].X = Math.Min(P[0].X, P[1].X);
                    P[2].X = P[3].X = Math.Max(P[2].X, P[3].X);
                }
                else
                {
                    P[0].X = P[1].X = Math.Max(P[0].X, P[1].X);
                    P[2].X = P[3].X = Math.Min(P[2].X, P[3].X);
                }
            }
            // The closing point was copied from TopLeft before snapping, and Point3d is a value
            // type, so it must be copied again to match the adjusted first point.
            P[4] = P[0];

            var g = BentleyInteropClasses.ComApp.CreateShapeElement1(null, ref P, MsdFillMode.msdFillModeFilled);

            return BentleyInteropClasses.ComApp.SmartSolid.ExtrudeClosedPlanarCurve(g, ExtrusionThickness, 0, true);
        }

        /// <summary>
        /// The cutter is wrapped in a throwaway Solid that is disposed once Subtract has produced
        /// the new Solid.
        /// </summary>
        private static Solid Cut(Solid solidToBeCutted, Element solidToCut)
        {
            using (var solidToBeRemoved = new Solid(string.Empty, string.Empty, solidToCut))
            {
                return solidToBeCutted.Subtract(solidToBeRemoved);
            }
        }

        /// <summary>
        /// On any failure the status bar shows the exception and the input Solid is returned
        /// unchanged, so one failed cut leaves that side uncut while the rest of the pyramid is
        /// still built.
        /// </summary>
        private static Solid CutFace(Solid SolidToBeCutted, BCOM.Point3d FaceTopLeft, BCOM.Point3d FaceBottomLeft,
            BCOM.Point3d FaceBottomRight, BCOM.Point3d FaceTopRight, double ExtrusionThickness)
        {
            try
            {
                var p = CreateCuboid(FaceTopLeft, FaceBottomLeft, FaceBottomRight, FaceTopRight, ExtrusionThickness);
                return Cut(SolidToBeCutted, p);
            }
            catch (Exception ex)
            {
                BentleyInteropClasses.ComApp.ShowStatus(string.Format("Exception occured: {0} / {1}  -- returning original 3D object", ex, ex.Message));
                return SolidToBeCutted;
            }
        }
        /// <summary>
        /// Builds a slab that bounds both the bottom and the offset top rectangle, then cuts away
        /// material outside each of the four slanted sides.
        /// </summary>
        internal Solid Pyramid(PyramidData data)
        {
            if (!data.HasVolume) return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "no volume");

            // A vector with NaN components has a NaN Length; these checks reject such axes before
            // any element is created.
            if (double.IsNaN(data.Up.Length))
                return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "invalid Up vector");
            if (double.IsNaN(data.BAxis.Length))
                return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "invalid BAxis vector");
            if (double.IsNaN(data.CAxis.Length))
                return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "invalid CAxis vector");

            try
            {
                // Bottom corners go counter-clockwise seen from +Z: (-B/2,-C/2), (+B/2,-C/2),
                // (+B/2,+C/2), (-B/2,+C/2), and index 4 repeats index 0 to close the ring.
                var BottomPoint = new BCOM.Point3d[5];
                BottomPoint[0].X = 0 - data.BottomBWidth / 2;
                BottomPoint[0].Y = 0 - data.BottomCWidth / 2;
                BottomPoint[0].Z = 0;

                BottomPoint[1] = BottomPoint[0]; BottomPoint[1].X += data.BottomBWidth;
                BottomPoint[2] = BottomPoint[1]; BottomPoint[2].Y += data.BottomCWidth;
                BottomPoint[3] = BottomPoint[2]; BottomPoint[3].X = BottomPoint[0].X;
                BottomPoint[4] = BottomPoint[0];

                var TopPoint = new BCOM.Point3d[5];
                // The top rectangle is centred at (TopBOffset, TopCOffset) at Z = Height. Example:
                // offset 1 and width 2 put X from 0 to 2.
                TopPoint[0].X = 0 + data.TopBOffset - data.TopBWidth / 2;
                TopPoint[0].Y = 0 + data.TopCOffset - data.TopCWidth / 2;
                TopPoint[0].Z = data.Height;

                TopPoint[1] = TopPoint[0]; TopPoint[1].X += data.TopBWidth;
                TopPoint[2] = TopPoint[1]; TopPoint[2].Y += data.TopCWidth;
                TopPoint[3] = TopPoint[2]; TopPoint[3].X = TopPoint[0].X;
                TopPoint[4] = TopPoint[0];

                // Finds the XY bounding box of all eight corners. The first loop starts at 1
                // because index 0 seeded the extremes.
                double xMax = BottomPoint[0].X;
                double xMin = xMax;
                double yMax = BottomPoint[0].Y;
                double yMin = yMax;
                for (var n = 1; n <= 3; n++)
                {
                    xMax = Math.Max(xMax, BottomPoint[n].X);
                    xMin = Math.Min(xMin, BottomPoint[n].X);
                    yMax = Math.Max(yMax, BottomPoint[n].Y);
                    yMin = Math.Min(yMin, BottomPoint[n].Y);
                }

                for (var n = 0; n <= 3; n++)
                {
                    xMax = Math.Max(xMax, TopPoint[n].X);
                    xMin = Math.Min(xMin, TopPoint[n].X);
                    yMax = Math.Max(yMax, TopPoint[n].Y);
                    yMin = Math.Min(yMin, TopPoint[n].Y);
                }
                // Example: a 4×4 bottom with a 2×2 top offset by 1 gives X and Y from -2 to 2, so
                // the slab is 4×4×Height.
                var p1 = BentleyInteropClasses.ComApp.SmartSolid.CreateSlab(null, xMax - xMin, yMax - yMin, data.Height);
                // Moving to the box midpoint and Height/2 spans the slab from Z = 0 to Height
                // around the bounding box, given that the slab is created centred.
                var xMed = xMax - ((xMax - xMin) / 2);
                var YMed = yMax - ((yMax - yMin) / 2);
                var ZMed = data.Height / 2;
                Transform.Move(p1, xMed, YMed, ZMed);

                // The innermost cut removes the +X side (corners 1–2), followed by +Y (2–3), -X
                // (3–0) and -Y (0–1). Each face is given top, bottom, bottom, top so that every
                // cutter uses the same winding.
                var FinalSolid =
                    CutFace(
                        CutFace(
                            CutFace(
                                CutFace(new Solid(MethodBase.GetCurrentMethod().Name, "Builder", p1),
                                    TopPoint[1], BottomPoint[1], BottomPoint[2], TopPoint[2], data.Height),
                                TopPoint[2], BottomPoint[2], BottomPoint[3], TopPoint[3], data.Height),
                            TopPoint[3], BottomPoint[3], BottomPoint[0], TopPoint[0], data.Height),
                        TopPoint[0], BottomPoint[0], BottomPoint[1], TopPoint[1], data.Height);

                // The combined cut result is oriented and moved to BottomCenter only after all
                // four cuts, so the cuts work in local coordinates.
                var graphic = FinalSolid.AsElement;
                Transform.TransformBy(graphic, data.Orientation, data.BottomCenter);

                return CreateSolid(MethodBase.GetCurrentMethod().Name, graphic);
            }
            catch (Exception e)
            {
                BentleyInteropClasses.ComApp.ShowStatus(
                    string.Format("Pyramid: Exception occured: {0} / {1}", e, e.Message));

                // A failure anywhere in the build yields a skipped Solid rather than a partial
                // one.
                return SkipPrimitive(MethodBase.GetCurrentMethod().Name, e.Message);
            }
        }
        internal Solid Snout(SnoutData data)
        {
            if (!data.HasVolume)
                return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "no volume");

            // The cone is built directly between the two world-space centres with radii of half of
            // each diameter and an identity rotation, so no separate transform follows.
            var graphic = BentleyInteropClasses.ComApp.CreateConeElement1(null,
                (double)data.BottomDiameter / 2,
                Transform.ToPoint3d(data.BottomCenter),
                (double)data.TopDiameter / 2,
                Transform.ToPoint3d(data.TopCenter),
                BentleyInteropClasses.ComApp.Matrix3dIdentity());

            return CreateSolid(MethodBase.GetCurrentMethod().Name, graphic);
        }
        public Solid RectangularTorus(RectangularTorusData data)
        {
            if (!data.HasVolume) return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "no volume");

            // Despite their names, these hold half the cross-section width and half the height.
            // Example: Diameter 2 and radius 5 give a rectangle from X = 4 to 6.
            var diameter = 0.5 * data.Diameter;
            var height = 0.5 * data.Height;
            var arcRadius = data.Arc.Radius;
            // A half-width larger than the bend radius would push the profile across the revolve
            // axis, so such data is skipped; equal values put the inner edge on the axis and the
            // Pie branch handles them.
            if (arcRadius < diameter) return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "invalid data");
            if (arcRadius == diameter) return Pie(data);

            var points = new BCOM.Point3d[]
            {
                (BCOM.Point3d)new Point3d( -diameter+arcRadius, 0, -height),
                (BCOM.Point3d)new Point3d( +diameter+arcRadius, 0, -height),
                (BCOM.Point3d)new Point3d( +diameter+arcRadius, 0, +height),
                (BCOM.Point3d)new Point3d( -diameter+arcRadius, 0, +height),
                new BCOM.Point3d(),
            }.ToArray();
            // The closing point repeats the first so the line string forms a closed rectangle.
            points[4] = points[0];
            var profile = BentleyInteropClasses.ComApp.CreateLineElement1(null, ref points);
            var center = new Point3d(0, 0, 0);
            var axis = new Vector3d(0, 0, 1);
            var angle = data.Arc.AngleRadians;
            // Revolves the rectangle about the Z axis through the origin by the arc's sweep. The
            // result is capped, oriented and moved to the arc's anchor.
            var g = BentleyInteropClasses.ComApp.SmartSolid.RevolveProfile(profile, center, axis, angle, 0) as SmartSolidElement;
            g.CapSurface();
            var w = Transform.ToTransform3d(data.Arc.Anchor.Orientation);
            g.Transform(ref w);
            Transform.Move(g, data.Arc.Anchor.Position);
            
            return CreateSolid(MethodBase.GetCurrentMethod().Name, g);
        }

        /// <summary>
        /// Builds a flat sector (line from the centre, arc, line back) at Z = -Height/2 and
        /// extrudes it by Height, so it spans ±Height/2 like the revolved torus.
        /// </summary>
        private Solid Pie(RectangularTorusData data)
        {
            var arcRadius = data.Diameter;
            var z = -0.5 * data.Height;
            var end = data.Arc.AngleRadians;
            var h = new List<ChainableElement>();
            var p1 = new Point3d(0, 0, z);
            var p2 = new Point3d(arcRadius * Math.Cos(end), arcRadius * Math.Sin(end), z);
            var p3 = new Point3d(arcRadius, 0, z);
            h.Add(BentleyInteropClasses.ComApp.CreateLineElement2(null, p1, p2));
            // Arc from p2 around p1 to p3, the point at angle 0, closing the sector with the two
            // lines.
            h.Add(BentleyInteropClasses.ComApp.CreateArcElement1(null, p2, p1, p3));
            h.Add(BentleyInteropClasses.ComApp.CreateLineElement2(null, p3, p1));

            var pie = BentleyInteropClasses.ComApp.CreateComplexShapeElement1(h.ToArray(), MsdFillMode.msdFillModeNotFilled);
            var extrude = BentleyInteropClasses.ComApp.SmartSolid.ExtrudeClosedPlanarCurve(pie, data.Height, 0, true);

            var w = Transform.ToTransform3d(data.Arc.Anchor.Orientation);
            extrude.Transform(ref w);
            Transform.Move(extrude, data.Arc.Anchor.Position);

            return CreateSolid(MethodBase.GetCurrentMethod().Name, extrude);
        }
        /// <summary>
        /// Major radius is the arc radius and tube radius is half the diameter; the sweep is
        /// converted to degrees for CreateTorus.
        /// </summary>
        public Solid CircularTorus(CircularTorusData data)
        {
            if (!data.HasVolume) return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "no volume");

            var angleInDegrees = Degrees(data.Arc.AngleRadians);
            var graphic = BentleyInteropClasses.ComApp.SmartSolid.CreateTorus(null, data.Arc.Radius, data.Diameter / 2, angleInDegrees);
            var w = Transform.ToTransform3d(data.Arc.Anchor.Orientation);
            graphic.Transform(ref w);
            Transform.Move(graphic, data.Arc.Anchor.Position);

            return CreateSolid(MethodBase.GetCurrentMethod().Name, graphic);
        }

        public Solid Extrusion(ExtrusionData data)
        {
            if (!data.HasVolume) return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "no volume");

            // A profile whose every vertex sits at the origin with no fillet has nothing to
            // extrude, so it is skipped.
            if (data.Vertices.All(v => v.FilletRadius == 0 && v.X == 0 && v.Y == 0))
                return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "all vertices are 0");

            var location2 = new List<ChainableElement>();
            AddPath(location2, data.Vertices);
            var linearPath = location2.ToArray();
            var shape = BentleyInteropClasses.ComApp.CreateComplexShapeElement1(ref linearPath, MsdFillMode.msdFillModeNotFilled);
            // Scaling by the shape normal's Z sign keeps the extrusion on the same side of the
            // profile plane whatever the vertex winding. Example: a normal Z of -1 and Height 3
            // give -3.
            var h = shape.Normal.Z * data.Height;
            var result = BentleyInteropClasses.ComApp.SmartSolid.ExtrudeClosedPlanarCurve(shape, h, 0, true);
            // The profile origin is LocalOrigin mapped through the data's anchor, while the
            // rotation comes from that anchor's orientation.
            var anchor = new Anchor(data.Anchor.LocalToGlobal(data.LocalOrigin), data.Anchor.Orientation);
            var w = Transform.ToTransform3d(anchor.Orientation);
            result.Transform(ref w);
            Transform.Move(result, anchor.Position);

            return CreateSolid(MethodBase.GetCurrentMethod().Name, result);
        }

        /// <summary>
        /// For a non-zero radius it tries to fit a fillet arc between the edges running from mid to
        /// its two neighbours; if that fails, or the radius is zero, it adds the bare corner point.
        /// </summary>
        private void AddFillet(List<object> objects, Point2D left, Point2D mid, Point2D right, double radius)
        {
            if (!Transform.IsZero(radius))
            {
                var u = left - mid;
                var v = right - mid;
                var arc = ArcSegment.TryFromFillet(ref mid, ref u, ref v, radius);
                objects.Add(arc != null ? (object)arc : mid);
            }
            else
            {
                objects.Add(mid);
            }
        }

        /// <summary>
        /// Each vertex becomes one path entry, with neighbours wrapping around at both ends. Each
        /// entry then adds its arc, if any, and a line to the next entry's start. This indexing
        /// needs at least two vertices.
        /// </summary>
        private void AddPath(List<ChainableElement> collection, IList<PositionWithFillet> vertices)
        {
            var path = new List<object>();

            // First transform the vertices into objects that have a start and end
            AddFillet(path, vertices[vertices.Count - 1].Position, vertices[0].Position, vertices[1].Position, vertices[0].FilletRadius);
            var n = vertices.Count;
            for (var i = 1; i < n - 1; i++)
            {
                AddFillet(path, vertices[i - 1].Position, vertices[i].Position, vertices[i + 1].Position,
                    vertices[i].FilletRadius);
            }
            AddFillet(path, vertices[n - 2].Position, vertices[n - 1].Position, vertices[0].Position, vertices[n - 1].FilletRadius);

            // Second convert them to MicroStation objects
            for (var i = 0; i < path.Count; i++)
            {
                var from = i;
                // The modulo wraps the last entry back to the first, closing the outline.
                var to = (i + 1) % path.Count;
                if (path[from] is ArcSegment arc)
                {
                    AddArc(collection, arc);
                }
                AddConnection(collection, path[from], path[to]);
            }
        }

        /// <summary>
        /// Maps angles from -360 upward into 0 to 360. Example: -90 gives 270.
        /// </summary>
        private double AngleIn0To360(double angleIn)
        {
            return (angleIn + 360) % 360;
        }

        /// <summary>
        /// Computes a sweep from normalized start and end angles and makes it negative when the arc
        /// runs clockwise. Example: start 350 and end 10 give 20, or -340 if the cross product is
        /// negative.
        /// </summary>
        private void AddArc(List<ChainableElement> collection, ArcSegment a)
        {
            var v1 = a.Start - a.Center;
            var v2 = a.End - a.Center;
            var start = AngleIn0To360(a.StartAngle);
            var end = AngleIn0To360(a.EndAngle);
            var sweepAngle = AngleIn0To360(end - start);
            // A negative Z component of the cross product of the start and end radius vectors
            // marks a clockwise turn from start to end.
            if (v1.X * v2.Y - v1.Y * v2.X < 0)
                sweepAngle -= 360;
            collection.Add(BentleyInteropClasses.ComApp.CreateArcElement2(null,
                new Point3d(a.Center), a.Radius, a.Radius, BentleyInteropClasses.ComApp.Matrix3dIdentity(),
                Radians(start), Radians(sweepAngle)));
        }

        /// <summary>
        /// Connecting lines of zero length, where a point or arc end already meets the next start,
        /// are left out.
        /// </summary>
        private void AddConnection(List<ChainableElement> collection, object from, object to)
        {
            var f = EndOf(from);
            var t = StartOf(to);
            if (!Point2D.Equals(f, t))
                collection.Add(BentleyInteropClasses.ComApp.CreateLineElement2(null,
                    f.ToPoint3d(), t.ToPoint3d()));
        }

        private Point2D StartOf(object obj)
        {
            if (obj is Point2D p2)
                return p2;

            if (obj is ArcSegment arc)
                return arc.Start;

            // Path entries are expected to be only Point2D corners or ArcSegment fillets.
            throw new ArgumentException($"{obj} has not a starting point");
        }

        private Point2D EndOf(object obj)
        {
            if (obj is Point2D p2)
                return p2;

            if (obj is ArcSegment arc)
                return arc.End;

            throw new ArgumentException($"{obj} has not a ending point");
        }

        internal Solid Revolution(RevolutionData data)
        {
            if (!data.HasVolume) return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "no volume");

            return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "not implemented");
        }
    }
}
