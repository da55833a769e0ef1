/*
 * Builds BricsCAD solids from parametric primitive data such as boxes, cylinders, dishes,
 * pyramids, snouts, tori, extrusions and revolutions. Each public primitive method checks its data
 * and wraps a fresh Graphic in a Painter.Solid through CreateSolid. It then shapes that Graphic
 * with Solid3d calls such as CreateBox, CreateFrustum, Revolve, Extrude and boolean operations,
 * and places it with the Transform helpers. Invalid input, empty results and exceptions are logged
 * through SkipPrimitive and come back as placeholder solids instead of propagating. InsertPart
 * later puts a finished solid on the configured support layer and raises NewSolid. Extrusion
 * profiles pass through AddPath, which turns filleted vertices into a closed loop of arcs and
 * lines.
 */
using Bricscad.ApplicationServices;

using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Geometry.Curves;
using Dravarix.Habitus.Model.Primitives;

using DRALAVIK.Utilities.Logging;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Media3D;

using Teigha.DatabaseServices;
using Teigha.Geometry;

using static Dravarix.Habitus.Model.Primitives.DishData;
using static DRALAVIK.Utilities.Logging.Logger;
using static System.Linq.Enumerable;
using static System.Math;
using static System.Reflection.MethodBase;

namespace DRALAVIK.BricsCAD.Painter
{
    using Painter = DRALAVIK.Painter;

    public class Builder : Painter.IBuilder
    {
        private const double Deg90 = PI / 2;
        private const double Deg360 = 2 * PI;

        /// <summary>
        /// Subscribers get the wrapper solid, not the bare Graphic.
        /// </summary>
        public delegate void EventNewSolid(Painter.Solid entity);

        /// <summary>
        /// Raised only by InsertPart, after the layer has been assigned, and only for solids whose
        /// Element is a Graphic.
        /// </summary>
        public event EventNewSolid NewSolid;

        /// <summary>
        /// Matrix3D is a value type, so every builder owns its own copy; a child builder copies its
        /// parent's matrix and then changes only that copy.
        /// </summary>
        private Matrix3D worldTransform;

        public Matrix3D WorldTransform
        {
            get { return this.worldTransform; }
            set { this.worldTransform = value; }
        }

        /// <summary>
        /// Calls to this method are compiled only into DEBUG builds, and its body is empty there
        /// too.
        /// </summary>
        [Conditional("DEBUG")]
        private void Log(object o)
        {
        }

        /// <summary>
        /// A root builder starts with no world transform, the identity matrix.
        /// </summary>
        public Builder()
        {
            this.WorldTransform = Matrix3D.Identity;
        }

        public Builder(Builder other)
        {
            this.WorldTransform = other.WorldTransform;
        }

        /// <summary>
        /// Copies the parent's world transform and then appends the anchor's matrix to it, leaving
        /// the parent unchanged.
        /// </summary>
        public Builder(Builder other, Anchor localAnchor)
            : this(other)
        {
            // Append is called on the field rather than on the WorldTransform property, because
            // the property getter returns a copy of the struct and appending to that copy would be
            // lost.
            this.worldTransform.Append(localAnchor.Matrix);
        }

        /// <summary>
        /// Produces a child builder whose world transform is this builder's transform with the
        /// anchor's matrix appended.
        /// </summary>
        public Painter.IBuilder NewBulder(Anchor anchor)
        {
            return new Builder(this, anchor);
        }

        /// <summary>
        /// Hands a finished solid to the NewSolid subscribers. Exceptions are reported through the
        /// logger and not rethrown.
        /// </summary>
        public void InsertPart(Painter.Solid entity)
        {
            // ToString is not overridden here, so this prints the full type name followed by
            // ".InsertPart()".
            Console.WriteLine(ToString() + "." + GetCurrentMethod().Name + "()");
            try
            {
                // A null entity and an Element that is not a Graphic both end in the message-box
                // branch below.
                var graphic = entity?.Element as Graphic;
                if (graphic != null)
                {
                    // An empty or null LayerSupport setting leaves the Graphic on whatever layer
                    // it already has.
                    if (!string.IsNullOrEmpty(Settings3D.Instance.LayerSupport))
                    {
                        try
                        {
                            graphic.Layer = Settings3D.Instance.LayerSupport;
                        }
                        catch (Exception ex)
                        {
                            // A failed layer assignment is only logged; the solid is still passed
                            // on to NewSolid below.
                            Logger.LogAndPrint(@"Layer of part can't be set!");
                            Logger.LogAndPrint(ex);
                        }
                    }
                    NewSolid?.Invoke(entity);
                }
                else
                {
                    System.Windows.MessageBox.Show("No geometry elements return from part function");
                }
            }
            catch (Exception ex)
            {
                // Catches exceptions thrown by NewSolid subscribers as well as by the code above.
                Logger.ShowExceptionMessage(ex);
            }
        }

        /// <summary>
        /// Both the wrapper and its Graphic get the same type string. Callers pass
        /// GetCurrentMethod().Name, so the type reads "Cuboid", "Dish" and so on.
        /// </summary>
        private Painter.Solid CreateSolid(string type)
        {
            return new Painter.Solid(type, "Builder", new Graphic(type, "Builder"), null);
        }

        /// <summary>
        /// Logs why the primitive was dropped and returns a placeholder whose type is "skipped "
        /// plus the method name, for example "skipped Pyramid". Callers therefore receive a Solid
        /// with an empty Graphic rather than null.
        /// </summary>
        private Painter.Solid SkipPrimitive(string what, string reason)
        {
            Logger.LogAndPrint("Skipping " + what + ", reason: " + reason);
            return CreateSolid("skipped " + what);
        }

        /// <summary>
        /// For example, 90 degrees gives PI/2 and 360 degrees gives 2*PI.
        /// </summary>
        private static double DegreeToRadian(double degree)
        {
            return degree * PI / 180.0;
        }

        /// <summary>
        /// Returns Atan(gegenkatete / ankatete); AngleOf(3, 3) is PI/4. A zero ankatete with a
        /// nonzero gegenkatete divides to an infinity, and Atan turns that into ±PI/2.
        /// </summary>
        private static double AngleOf(double ankatete, double gegenkatete)
        {
            return Atan(gegenkatete / ankatete);
        }

        /// <summary>
        /// Builds an axis-aligned box with the three lengths and centres it on data.Center.
        /// </summary>
        public Painter.Solid Cuboid(CuboidData data)
        {
            try
            {
                if (!data.HasVolume)
                {
                    return SkipPrimitive(GetCurrentMethod().Name, "no volume");
                }
                var solidInfo = CreateSolid(GetCurrentMethod().Name);
                var graphic = (Graphic)solidInfo.Element;
                // CreateBox centres the box on the origin, so one Move to the centre is enough to
                // place it.
                graphic.CreateBox(data.XLength, data.YLength, data.ZLength);
                if (graphic.IsNull)
                {
                    graphic.Dispose();
                    return SkipPrimitive(GetCurrentMethod().Name, "CreateBox did not create volume");
                }
                Transform.Move(graphic, data.Center);
                return solidInfo;
            }
            catch (Exception ex)
            {
                // Every primitive turns an exception into a logged placeholder, so one bad
                // primitive does not stop the primitives that follow it.
                string reason = $"Exception occured:\n{ex}";
                return SkipPrimitive(GetCurrentMethod().Name, reason);
            }
        }

        public Painter.Solid Cylinder(CylinderData data)
        {
            try
            {
                if (!data.HasVolume)
                {
                    return SkipPrimitive(GetCurrentMethod().Name, "no volume");
                }
                var radius = data.Diameter / 2.0;
                var solidInfo = CreateSolid(GetCurrentMethod().Name);
                var graphic = (Graphic)solidInfo.Element;
                // Equal base and top radii make the frustum a straight cylinder. CreateFrustum
                // centres the body on the origin, so its base sits at -Height/2.
                graphic.CreateFrustum(data.Height, radius, radius, radius);
                if (graphic.IsNull)
                {
                    graphic.Dispose();
                    return SkipPrimitive(GetCurrentMethod().Name, "CreateFrustum did not create volume");
                }
                // Lifting the body by half its height puts the bottom face at z=0. The orientation
                // then turns it about its bottom centre, and only afterwards is it moved onto
                // BottomCenter.
                Transform.Move(graphic, 0, 0, data.Height / 2);
                Transform.TransformBy(graphic, data.Orientation);
                Transform.Move(graphic, data.BottomCenter);
                return solidInfo;
            }
            catch (Exception ex)
            {
                string reason = $"Exception occured:\n{ex}";
                return SkipPrimitive(GetCurrentMethod().Name, reason);
            }
        }

        public Painter.Solid Dish(DishData data)
        {
            try
            {
                if (!data.HasVolume)
                {
                    return SkipPrimitive(GetCurrentMethod().Name, "no volume");
                }
                // Spherical caps are cut from a full sphere; every other dish is revolved from a
                // quarter ellipse in EllipsedDish.
                if (data.IsShpereSegment)
                {
                    var solidInfo = CreateSolid(GetCurrentMethod().Name);
                    var graphic = (Graphic)solidInfo.Element;
                    double r = data.Diameter / 2;
                    // Sphere radius from the chord half-width r and the cap height h is R = (r² +
                    // h²) / (2h). For a diameter of 8 and a height of 2, r = 4 and R = (16 + 4) /
                    // 4 = 5; for a diameter of 10 and a height of 5 this gives R = 5, a
                    // hemisphere.
                    double sphereRadius = (r * r + data.Height * data.Height) / (2 * data.Height);
                    graphic.CreateSphere(sphereRadius);
                    if (graphic.IsNull)
                    {
                        graphic.Dispose();
                        return SkipPrimitive(GetCurrentMethod().Name, "CreateSphere did not create volume");
                    }
                    // The sphere top is placed at z=Height and clipped to the slab 0..Height,
                    // leaving the cap, which is then oriented and moved onto BottomCenter.
                    Transform.Move(graphic, Vector3d.ZAxis * (data.Height - sphereRadius));
                    using (var cut = new Solid3d())
                    {
                        // A box 2R wide in X and Y covers the whole sphere sideways, so only its
                        // height of Height clips the sphere.
                        cut.CreateBox(2 * sphereRadius, 2 * sphereRadius, data.Height);
                        Transform.Move(cut, Vector3d.ZAxis * (data.Height / 2));
                        graphic.BooleanOperation(BooleanOperationType.BoolIntersect, cut);
                    }
                    // Checked again because the intersection itself can leave an empty solid.
                    if (graphic.IsNull)
                    {
                        graphic.Dispose();
                        return SkipPrimitive(GetCurrentMethod().Name, "intersection of sphere returns null volume");
                    }
                    Transform.TransformBy(graphic, data.Orientation);
                    Transform.Move(graphic, data.BottomCenter);
                    return solidInfo;
                }
                // Reached only for dishes that have volume but are not sphere segments.
                return EllipsedDish(data);
            }
            catch (Exception ex)
            {
                string reason = $"Exception occured:\n{ex}";
                return SkipPrimitive(GetCurrentMethod().Name, reason);
            }
        }

        /// <summary>
        /// Builds a half ellipsoid: a quarter ellipse with semi-axis Height along X and Diameter/2
        /// along Y is revolved about X, then stood up, oriented and moved onto BottomCenter.
        /// </summary>
        internal Painter.Solid EllipsedDish(DishData data)
        {
            try
            {
                // Diameter is checked here because this method can also be called directly,
                // without Dish's HasVolume check.
                if (Transform.IsZero(data.Diameter))
                {
                    return SkipPrimitive(GetCurrentMethod().Name, $"diameter is {data.Diameter}");
                }
                double r = data.Diameter / 2;
                Point3d center = Point3d.Origin;
                Vector3d normal = Vector3d.ZAxis;
                Vector3d yAxis = Vector3d.YAxis * r;
                Vector3d xAxis = Vector3d.XAxis * data.Height;
                double start = 0.0;
                double end = 2.0 * PI;
                Vector3d majorAxis;
                double ratio;
                // The Ellipse constructor takes the longer axis as the major axis and needs a
                // ratio of at most 1. For a diameter of 10 and a height of 2, r = 5 > 2, so the Y
                // axis of length 5 is major and the ratio is 2 / 5 = 0.4. When r equals Height the
                // else branch gives ratio 1, a circle.
                if (r < data.Height)
                {
                    majorAxis = xAxis;
                    ratio = r / data.Height;
                }
                else
                {
                    majorAxis = yAxis;
                    ratio = data.Height / r;
                }
                // These four corners outline the rectangle x in 0..Height, y in 0..r, which covers
                // exactly the first quadrant of the ellipse.
                Point3d p1 = new Point3d(0, 0, 0);
                Point3d p2 = new Point3d(data.Height, 0, 0);
                Point3d p3 = new Point3d(data.Height, r, 0);
                Point3d p4 = new Point3d(0, r, 0);
                using (var triangle = new Point3dCollection(new Point3d[] { p1, p2, p3, p4 }))
                using (var polyline = new Polyline3d(Poly3dType.SimplePoly, triangle, true))
                using (var ellipse = new Ellipse(center, normal, majorAxis, ratio, start, end))
                using (var curves = new DBObjectCollection { ellipse, polyline })
                using (var regions = Region.CreateFromCurves(curves))
                using (var outer = (Region)regions[0])
                using (var inner = (Region)regions[1])
                {
                    // SetDatabaseDefaults gives the regions the current database's default
                    // properties before they are used in the boolean operation.
                    outer.SetDatabaseDefaults();
                    inner.SetDatabaseDefaults();
                    // Intersecting the two regions keeps only the part of the ellipse inside the
                    // rectangle, the quarter ellipse that is revolved below.
                    outer.BooleanOperation(BooleanOperationType.BoolIntersect, inner);

                    var solidInfo = CreateSolid(GetCurrentMethod().Name);
                    var graphic = (Graphic)solidInfo.Element;
                    // A full turn about the X axis sweeps the quarter ellipse into half an
                    // ellipsoid, with its flat face at x=0 and its apex at x=Height.
                    graphic.Revolve(outer, Point3d.Origin, Vector3d.XAxis, 2 * PI);
                    if (graphic.IsNull)
                    {
                        graphic.Dispose();
                        return SkipPrimitive(GetCurrentMethod().Name, "Revolve did not create volume");
                    }
                    // A quarter turn about Y moves the revolution axis from X onto the Z line. The
                    // dish then stands along Z like the other primitives before it is oriented and
                    // placed.
                    Transform.RotateAboutY(graphic, -Deg90);
                    Transform.TransformBy(graphic, data.Orientation);
                    Transform.Move(graphic, data.BottomCenter);
                    return solidInfo;
                }
            }
            catch (Exception ex)
            {
                string reason = $"Exception occured:\n{ex}";
                return SkipPrimitive(GetCurrentMethod().Name, reason);
            }
        }

        /// <summary>
        /// Extrudes a rectangle centred on the origin: BWidth long along BAxis, CWidth along CAxis,
        /// with Height as the extrusion distance. The result is written into the solid passed in.
        /// </summary>
        private static void CreateCuboid(Solid3d solid, Vector3d BAxis, double BWidth, Vector3d CAxis, double CWidth, Vector3d Up, double Height)
        {
            // Origin is connection point
            // Left,Front is Plus
            // Right,Back ist Minus
            var start = Point3d.Origin - BAxis * BWidth / 2 - CAxis * CWidth / 2;
            // The corners run start, front, right, back around the rectangle, so the closed
            // polyline never crosses itself.
            var front = start + BAxis * BWidth;
            var right = front + CAxis * CWidth;
            var back = right - BAxis * BWidth;
            using (var points = new Point3dCollection(new Point3d[] { start, front, right, back }))
            using (var polyline = new Polyline3d(Poly3dType.SimplePoly, points, true))
            using (var curves = new DBObjectCollection { polyline })
            using (var regions = Region.CreateFromCurves(curves))
            using (var region = (Region)regions[0])
            {
                region.SetDatabaseDefaults();
                double upScaling = 1.0;
                // In BricsCAD versions before major version 24, the extrusion height is multiplied
                // by the first component of Up whose absolute value exceeds 0.1, checking Z, then
                // Y, then X, and falling back to 1. With Up = (0, 0, -1), upScaling is -1 and the
                // extrusion runs the other way.
                if (Application.Version.Major < 24)
                {
                    // Up direction within of (X,Y,Z)
                    // in BC220, Up is not used for Extrude 
                    upScaling = Abs(Up.Z) > 0.1 ? Up.Z : Abs(Up.Y) > 0.1 ? Up.Y : Abs(Up.X) > 0.1 ? Up.X : 1;
                }
                // Extrude follows the region normal; a negative distance reverses the direction,
                // and the taper angle is 0.
                solid.Extrude(region, upScaling * Height, 0.0);
            }
        }

        /// <summary>
        /// Carves a pyramid frustum with an offset top. It starts from a block that covers the base
        /// and the top footprint, then subtracts four tilted cutter blocks, one per side. The
        /// result is moved onto BottomCenter.
        /// </summary>
        public Painter.Solid Pyramid(PyramidData data)
        {
            try
            {
                if (!data.HasVolume)
                {
                    return SkipPrimitive(GetCurrentMethod().Name, "no volume");
                }
                // A NaN length shows that a vector holds NaN components. Such a vector would spoil
                // every later transform, so it is rejected up front.
                if (double.IsNaN(data.Up.Length))
                {
                    return SkipPrimitive(GetCurrentMethod().Name, "invalid Up vector");
                }
                if (double.IsNaN(data.BAxis.Length))
                {
                    return SkipPrimitive(GetCurrentMethod().Name, "invalid BAxis vector");
                }
                if (double.IsNaN(data.CAxis.Length))
                {
                    return SkipPrimitive(GetCurrentMethod().Name, "invalid CAxis vector");
                }

                var solidInfo = CreateSolid(GetCurrentMethod().Name);
                var graphic = (Graphic)solidInfo.Element;
                using (var solidFront = new Solid3d())
                using (var solidBack = new Solid3d())
                using (var solidLeft = new Solid3d())
                using (var solidRight = new Solid3d())
                {
                    // The block must hold the wider of the base and the shifted top. 2*Max(top/2 +
                    // offset, top/2 - offset) equals top + 2|offset|. With a base of 10, a top of
                    // 4 and an offset of 5, this is 14, so bWidth is 14.
                    double bWidth = Max(data.BottomBWidth, 2 * Max(data.TopBWidth / 2 + data.TopBOffset, data.TopBWidth / 2 - data.TopBOffset));
                    double cWidth = Max(data.BottomCWidth, 2 * Max(data.TopCWidth / 2 + data.TopCOffset, data.TopCWidth / 2 - data.TopCOffset));
                    var BAxis = Transform.ToVector3d(data.BAxis);
                    var CAxis = Transform.ToVector3d(data.CAxis);
                    var Up = Transform.ToVector3d(data.Up);
                    // The base block is built straight into the result Graphic, so all four
                    // subtractions below act on it.
                    CreateCuboid(graphic, BAxis, bWidth, CAxis, cWidth, Up, data.Height);
                    if (graphic.IsNull)
                    {
                        graphic.Dispose();
                        return SkipPrimitive(GetCurrentMethod().Name, "CreateCuboid(pyramid,...) did not create volume");
                    }
                    // w is how far the top front edge lies inside the bottom front edge, measured
                    // along BAxis. With base 10, top 4 and offset 0, w = 3. A negative w means the
                    // top overhangs the base on that side.
                    double w = data.BottomBWidth / 2 - data.TopBWidth / 2 + data.TopBOffset;
                    // The cutter edge length is 2(|w| + Height), enough to cover the whole slanted
                    // side. With w = 3 and Height = 3, it is 12.
                    double l = 2 * (Abs(w) + data.Height);
                    CreateCuboid(solidFront, BAxis, l, CAxis, cWidth, Up, l);
                    // Tilts the cutter about CAxis to the side's slope. Its angle from the
                    // vertical is Atan(w / Height), so w = 3 and Height = 3 give -90° + 45° =
                    // -45°. The cutter is then shifted to the bottom front edge at
                    // -BottomBWidth/2.
                    Transform.RotateAboutAxis(solidFront, data.CAxis, -Deg90 + AngleOf(data.Height, w));
                    Transform.Move(solidFront, BAxis * -data.BottomBWidth / 2);

                    // Mirrors the front side: the offset enters with the opposite sign, and both
                    // the tilt sign and the edge position flip.
                    w = data.BottomBWidth / 2 - data.TopBWidth / 2 - data.TopBOffset;
                    l = 2 * (Abs(w) + data.Height);
                    CreateCuboid(solidBack, BAxis, l, CAxis, cWidth, Up, l);
                    Transform.RotateAboutAxis(solidBack, data.CAxis, Deg90 - AngleOf(data.Height, w));
                    Transform.Move(solidBack, BAxis * data.BottomBWidth / 2);

                    // The left and right cutters repeat the same steps along CAxis and tilt about
                    // BAxis.
                    w = data.BottomCWidth / 2 - data.TopCWidth / 2 + data.TopCOffset;
                    l = 2 * (Abs(w) + data.Height);
                    CreateCuboid(solidLeft, BAxis, bWidth, CAxis, l, Up, l);
                    Transform.RotateAboutAxis(solidLeft, data.BAxis, Deg90 - AngleOf(data.Height, w));
                    Transform.Move(solidLeft, CAxis * -data.BottomCWidth / 2);

                    w = data.BottomCWidth / 2 - data.TopCWidth / 2 - data.TopCOffset;
                    l = 2 * (Abs(w) + data.Height);
                    CreateCuboid(solidRight, BAxis, bWidth, CAxis, l, Up, l);
                    Transform.RotateAboutAxis(solidRight, data.BAxis, -Deg90 + AngleOf(data.Height, w));
                    Transform.Move(solidRight, CAxis * data.BottomCWidth / 2);

                    // Subtractions run front, back, left, right. After each one the result is
                    // checked, because a cutter that removes everything leaves a null solid.
                    graphic.BooleanOperation(BooleanOperationType.BoolSubtract, solidFront);
                    if (graphic.IsNull)
                    {
                        graphic.Dispose();
                        solidBack.Dispose();
                        solidLeft.Dispose();
                        solidRight.Dispose();
                        return SkipPrimitive(GetCurrentMethod().Name, "subtraction of front returns null volume");
                    }
                    graphic.BooleanOperation(BooleanOperationType.BoolSubtract, solidBack);
                    if (graphic.IsNull)
                    {
                        graphic.Dispose();
                        solidLeft.Dispose();
                        solidRight.Dispose();
                        return SkipPrimitive(GetCurrentMethod().Name, "subtraction of back returns null volume");
                    }
                    graphic.BooleanOperation(BooleanOperationType.BoolSubtract, solidLeft);
                    if (graphic.IsNull)
                    {
                        graphic.Dispose();
                        solidRight.Dispose();
                        return SkipPrimitive(GetCurrentMethod().Name, "subtraction of left returns null volume");
                    }
                    graphic.BooleanOperation(BooleanOperationType.BoolSubtract, solidRight);
                    if (graphic.IsNull)
                    {
                        graphic.Dispose();
                        return SkipPrimitive(GetCurrentMethod().Name, "subtraction of right returns null volume");
                    }

                    // No orientation transform is applied here, because the block and the cutters
                    // were already built along the world BAxis, CAxis and Up vectors.
                    Transform.Move(graphic, data.BottomCenter);
                    return solidInfo;
                }
            }
            catch (Exception ex)
            {
                string reason = $"Exception occured:\n{ex}";
                return SkipPrimitive(GetCurrentMethod().Name, reason);
            }
        }

        public Painter.Solid Snout(SnoutData data)
        {
            try
            {
                if (!data.HasVolume)
                {
                    return SkipPrimitive(GetCurrentMethod().Name, "no volume");
                }

                var solidInfo = CreateSolid(GetCurrentMethod().Name);
                var graphic = (Graphic)solidInfo.Element;
                var bottomRadius = data.BottomDiameter / 2;
                var topRadius = data.TopDiameter / 2;
                // The bottom radius is raised to at least 0.01, so a bottom diameter of 0 still
                // gives a base radius of 0.01. The top radius is used as is, so a top diameter of
                // 0 gives a cone.
                bottomRadius = Max(0.01, bottomRadius);
                graphic.CreateFrustum(
                    data.Height,
                    bottomRadius,
                    bottomRadius,
                    topRadius);
                if (graphic.IsNull)
                {
                    graphic.Dispose();
                    return SkipPrimitive(GetCurrentMethod().Name, "CreateFrustum did not create a volume");
                }
                // Uses the same placement as Cylinder: the bottom goes to z=0, the orientation
                // turns it about the bottom centre, and then it is moved onto BottomCenter.
                Transform.Move(graphic, 0, 0, data.Height / 2);
                Transform.TransformBy(graphic, data.Orientation);
                Transform.Move(graphic, data.BottomCenter);
                return solidInfo;
            }
            catch (Exception ex)
            {
                string reason = $"Exception occured:\n{ex}";
                return SkipPrimitive(GetCurrentMethod().Name, reason);
            }
        }

        /// <summary>
        /// Sweeps a profile region along an arc. The profile is first moved into the plane
        /// perpendicular to bDirection at bPosition, then revolved about the arc anchor's Z axis.
        /// The region passed in is transformed in place, and the result's IsNull is left for the
        /// caller to check.
        /// </summary>
        private Painter.Solid Torus(Region region, Dravarix.Habitus.Geometry.Arc arc, Point3d bPosition, Vector3d bDirection)
        {
            var e = bDirection.GetNormal();
            var global = Transform.ToVector3d(arc.Anchor.Orientation.Z.Normalized());
            var cross = bDirection.CrossProduct(global).GetNormal();
            // Maps the world axes onto a frame at bPosition: X goes along bDirection × arc axis, Y
            // along the arc axis and Z along bDirection. A profile drawn in the XY plane therefore
            // ends up facing the sweep direction.
            var align = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, bPosition, cross, global, e);
            region.TransformBy(align);
            var solidInfo = CreateSolid(GetCurrentMethod().Name);
            var graphic = (Graphic)solidInfo.Element;
            // The revolution axis passes through the arc anchor position along its Z axis, and the
            // sweep angle is the arc's angle in radians.
            graphic.Revolve(region, Transform.ToPoint3d(arc.Anchor.Position), Transform.ToVector3d(arc.Anchor.Orientation.Z), arc.AngleRadians);
            return solidInfo;
        }

        public Painter.Solid RectangularTorus(RectangularTorusData data)
        {
            try
            {
                if (!data.HasVolume)
                {
                    return SkipPrimitive(GetCurrentMethod().Name, "no volume");
                }
                // Describes a profile rectangle centred on the origin, Diameter wide along X and
                // Height tall along Y. After alignment, X runs across the sweep and Y along the
                // arc axis.
                Point3d p1 = new Point3d(-0.5 * data.Diameter, -0.5 * data.Height, 0);
                Point3d p2 = new Point3d(+0.5 * data.Diameter, -0.5 * data.Height, 0);
                Point3d p3 = new Point3d(-0.5 * data.Diameter, +0.5 * data.Height, 0);
                Point3d p4 = new Point3d(+0.5 * data.Diameter, +0.5 * data.Height, 0);
                // The order p1, p2, p4, p3 walks the rectangle's outline. The numeric order p1,
                // p2, p3, p4 would cross itself.
                using (var triangle = new Point3dCollection(new Point3d[] { p1, p2, p4, p3 }))
                using (var polyline = new Polyline3d(Poly3dType.SimplePoly, triangle, true))
                using (var curves = new DBObjectCollection { polyline })
                using (var regions = Region.CreateFromCurves(curves))
                using (var region = (Region)regions[0])
                {
                    region.SetDatabaseDefaults();
                    var solidInfo = Torus(region, data.Arc, Transform.ToPoint3d(data.BPosition), Transform.ToVector3d(data.BDirection));
                    var graphic = (Graphic)solidInfo.Element;
                    if (graphic.IsNull)
                    {
                        graphic.Dispose();
                        return SkipPrimitive(GetCurrentMethod().Name, "Torus(region,...) did not create a volume");
                    }
                    return solidInfo;
                }
            }
            catch (Exception ex)
            {
                string reason = $"Exception occured:\n{ex}";
                return SkipPrimitive(GetCurrentMethod().Name, reason);
            }
        }

        public Painter.Solid CircularTorus(CircularTorusData data)
        {
            try
            {
                if (!data.HasVolume)
                {
                    return SkipPrimitive(GetCurrentMethod().Name, "no volume");
                }
                // A circle of radius Diameter/2 around the origin gives the round cross-section of
                // the torus tube.
                using (var circle = new Circle(Point3d.Origin, Vector3d.ZAxis, data.Diameter / 2))
                using (var curves = new DBObjectCollection { circle })
                using (var regions = Region.CreateFromCurves(curves))
                using (var region = (Region)regions[0])
                {
                    Painter.Solid solidInfo = Torus(region, data.Arc, Transform.ToPoint3d(data.BPosition), Transform.ToVector3d(data.BDirection));
                    var graphic = (Graphic)solidInfo.Element;
                    if (graphic.IsNull)
                    {
                        graphic.Dispose();
                        return SkipPrimitive(GetCurrentMethod().Name, "Torus(region, ...) did not create volume");
                    }

                    return solidInfo;
                }
            }
            catch (Exception ex)
            {
                string reason = $"Exception occured:\n{ex}";
                return SkipPrimitive(GetCurrentMethod().Name, reason);
            }
        }

        public Painter.Solid Extrusion(ExtrusionData data)
        {
            try
            {
                if (!data.HasVolume)
                {
                    return SkipPrimitive(GetCurrentMethod().Name, "no volume");
                }
                // All returns true for an empty list, so an Extrusion with no vertices is skipped
                // here and never reaches AddPath.
                if (data.Vertices.All(v => v.FilletRadius == 0 && v.X == 0 && v.Y == 0))
                {
                    return SkipPrimitive(GetCurrentMethod().Name, "all vertices are 0");
                }
                using (var curves = new DBObjectCollection())
                {
                    // Fills curves with the arcs and lines of the closed outline. A list of one
                    // vertex throws in AddPath and ends in the catch below.
                    AddPath(curves, data.Vertices);
                    using (var regions = Region.CreateFromCurves(curves))
                    using (var region = (Region)regions[0])
                    {
                        var height = data.Height;
                        // Extrude runs along the region normal. If any normal component is
                        // negative the height is negated, so a normal of (0, 0, -1) extrudes
                        // toward +Z.
                        if (region.Normal.X < 0 || region.Normal.Y < 0 || region.Normal.Z < 0)
                        {
                            height = -height;
                        }
                        var solidInfo = CreateSolid(GetCurrentMethod().Name);
                        var graphic = (Graphic)solidInfo.Element;
                        graphic.Extrude(region, height, 0.0);
                        if (graphic.IsNull)
                        {
                            graphic.Dispose();
                            return SkipPrimitive(GetCurrentMethod().Name, "Extrude did not create volume");
                        }
                        Anchor a = data.Anchor;
                        // The anchor position is replaced by the local origin converted to global
                        // coordinates, and the orientation is kept. The solid is then oriented
                        // about the world origin and moved to that point.
                        a = new Anchor(a.LocalToGlobal(data.LocalOrigin), a.Orientation);
                        Transform.TransformBy(graphic, a.Orientation);
                        Transform.Move(graphic, a.Position);
                        // Disposes each line and arc that AddPath created, once they are no longer
                        // needed.
                        foreach (var item in curves)
                        {
                            (item as IDisposable)?.Dispose();
                        }
                        return solidInfo;
                    }
                }
            }
            catch (Exception ex)
            {
                string reason = $"Exception occured:\n{ex}";
                return SkipPrimitive(GetCurrentMethod().Name, reason);
            }
        }

        /// <summary>
        /// Adds either the fillet arc at corner mid or, when the radius is zero or no fillet can be
        /// formed, the plain corner point. l and r point from the corner to its two neighbours.
        /// </summary>
        private void AddFillet(List<object> objects, Point2D left, Point2D mid, Point2D right, double radius)
        {
            if (!Transform.IsZero(radius))
            {
                var l = left - mid;
                var r = right - mid;
                // TryFromFillet returns null when it cannot form the fillet, and the plain corner
                // point is used instead.
                var fillet = ArcSegment.TryFromFillet(ref mid, ref l, ref r, radius);
                objects.Add(fillet != null ? (object)fillet : mid);
            }
            else
            {
                objects.Add(mid);
            }
        }

        /// <summary>
        /// Turns a closed vertex list into a closed loop of arcs and lines. First every corner
        /// becomes a point or a fillet arc. Then points that coincide with an adjacent arc end are
        /// dropped. Finally each item is joined to the next one, wrapping around to the first.
        /// </summary>
        private void AddPath(DBObjectCollection collection, IList<PositionWithFillet> vertices)
        {
            var objects = new List<object>();

            // Vertex 0 takes the last vertex as its left neighbour, so the outline closes. This
            // needs at least two vertices.
            AddFillet(
                objects,
                vertices[vertices.Count - 1].Position, vertices[0].Position, vertices[1].Position,
                vertices[0].FilletRadius);

            int maxIndex = vertices.Count;
            // The inner vertices 1 to Count-2 use their direct neighbours. With two vertices this
            // loop does not run at all.
            for (int i = 1; i < maxIndex - 1; i++)
            {
                AddFillet(
                    objects,
                    vertices[i - 1].Position, vertices[i].Position, vertices[i + 1].Position,
                    vertices[i].FilletRadius);
            }

            // The last vertex takes vertex 0 as its right neighbour, which closes the ring.
            AddFillet(
                objects,
                vertices[maxIndex - 2].Position, vertices[maxIndex - 1].Position, vertices[0].Position,
                vertices[maxIndex - 1].FilletRadius);


            //Clean up
            //Check unused Points
            int i1 = 0;
            // The scan is not cyclic: the first item has no previous item and the last has no
            // follower.
            while (i1 < objects.Count)
            {
                object prev = 0 < i1 ? objects[i1 - 1] : null;
                object test = objects[i1];
                object next = i1 < objects.Count - 1 ? objects[i1 + 1] : null;

                bool remove = IsObsoletePoint(test, prev, next);
                if (remove)
                {
                    // The index is not advanced after a removal, so the item that slides into this
                    // slot is tested against its new neighbours.
                    objects.RemoveAt(i1);
                }
                else
                {
                    ++i1;
                }
            }

            int objectsCount = objects.Count;
            // Each arc is emitted as a BricsCAD arc, then joined by a line to the start of the
            // following item. The index wraps with %, so the last item connects back to the first.
            for (int i = 0; i < objectsCount; ++i)
            {
                int p = i;
                int f = (i + 1) % objectsCount;
                if (objects[p] is ArcSegment fillet)
                {
                    Vector2D left = fillet.Start - fillet.Center;
                    Vector2D right = fillet.End - fillet.Center;
                    // Fillet angles are taken as degrees and moved into 0..360 before conversion.
                    // For example, -30 becomes 330 degrees, about 5.76 radians.
                    double start = DegreeToRadian((fillet.StartAngle + 360) % 360);
                    double end = DegreeToRadian((fillet.EndAngle + 360) % 360);
                    // A Teigha arc runs counterclockwise about its Z normal from its start angle
                    // to its end angle. A negative cross product means the fillet turns clockwise,
                    // so for sweeps under 180° the angles are swapped to draw the same short arc.
                    double cross = left.X * right.Y - left.Y * right.X;
                    if (cross < 0)
                    {
                        Utilities.Swap(ref start, ref end);
                    }
                    collection.Add(new Teigha.DatabaseServices.Arc(Transform.ToPoint3d(fillet.Center), Vector3d.ZAxis, fillet.Radius, start, end));
                }
                // Consecutive plain points produce a line between them; where an arc meets a
                // neighbour the line runs from the arc end to the next start, or is left out when
                // the two points are equal.
                AddConnection(collection, objects[p], objects[f]);
            }
        }

        /// <summary>
        /// Flags a plain point that lies within 0.01 of the end of the preceding arc or the start
        /// of the following arc. Such a point would only add a zero-length connection.
        /// </summary>
        private bool IsObsoletePoint(object testObject, object previous, object follower)
        {
            if (testObject is Point2D testPoint)
            {
                // When the previous item is an arc, only its end is compared and the follower is
                // not checked.
                if (previous is ArcSegment objA)
                {
                    return (testPoint - objA.End).Length < 0.01;
                }
                if (follower is ArcSegment objB)
                {
                    return (objB.Start - testPoint).Length < 0.01;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds a line from the end of one item to the start of the next, unless both points are
        /// equal.
        /// </summary>
        private void AddConnection(DBObjectCollection collection, object from, object to)
        {
            Point2D a = EndOf(from);
            Point2D b = StartOf(to);
            if (!Point2D.Equals(a, b))
            {
                collection.Add(new Line(Transform.ToPoint3d(a), Transform.ToPoint3d(b)));
            }
        }

        /// <summary>
        /// A plain point is both its own start and its own end; an arc yields its Start here and
        /// its End in EndOf.
        /// </summary>
        private Point2D StartOf(object obj)
        {
            if (obj is Point2D point)
            {
                return point;
            }
            if (obj is ArcSegment start)
            {
                return start.Start;
            }
            // Any other item type throws. Inside Extrusion this ends in the catch and produces a
            // skipped placeholder.
            throw new ArgumentException($"{obj} has not a starting point");
        }

        private Point2D EndOf(object obj)
        {
            if (obj is Point2D point)
            {
                return point;
            }
            if (obj is ArcSegment start)
            {
                return start.End;
            }
            throw new ArgumentException($"{obj} has not a ending point");
        }

        /// <summary>
        /// Revolves a closed profile about the X axis by data.Angle degrees, then places the
        /// result.
        /// </summary>
        public Painter.Solid Revolution(RevolutionData data)
        {
            try
            {
                if (!data.HasVolume)
                {
                    return SkipPrimitive(GetCurrentMethod().Name, "no volume");
                }
                // Profile vertices are taken as X and Y in the z=0 plane and closed into one
                // polyline.
                using (Point3dCollection vertice = new Point3dCollection(data.Vertices.Select(v => new Point3d(v.X, v.Y, 0)).ToArray()))
                using (var polyline = new Polyline3d(Poly3dType.SimplePoly, vertice, true))
                using (var curves = new DBObjectCollection { polyline })
                using (var regions = Region.CreateFromCurves(curves))
                using (var region = (Region)regions[0])
                {
                    var solidInfo = CreateSolid(GetCurrentMethod().Name);
                    var graphic = (Graphic)solidInfo.Element;
                    graphic.Revolve(region, Point3d.Origin, Vector3d.XAxis, DegreeToRadian(data.Angle));
                    // Here Origin is applied before Orientation, so the orientation also acts on
                    // that offset. Cylinder and Snout do the opposite and move last.
                    Transform.Move(graphic, data.Origin);
                    Transform.TransformBy(graphic, data.Orientation);
                    return solidInfo;
                }
            }
            catch (Exception ex)
            {
                string reason = $"Exception occured:\n{ex}";
                return SkipPrimitive(GetCurrentMethod().Name, reason);
            }
        }
    }
}
