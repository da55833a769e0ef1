/*
 * Turns primitive shape records (cuboid, cylinder, dish, pyramid, snout, rectangular and circular
 * torus, extrusion and revolution) into AutoCAD solids. Most builder methods first reject records
 * without volume, returning a labelled placeholder solid from SkipPrimitive instead of null. They
 * then build the shape around the origin with Solid3d primitives, curve regions, extrusion,
 * revolution or Boolean cuts. Finally they place it at the record's position, turned by its
 * orientation where the record has one. Extrusion outlines go through AddPath, which turns
 * filleted corner vertices into arcs and joining lines. InsertPart takes a finished solid, puts it
 * on the configured support layer and passes it to NewSolid3d subscribers.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Geometry.Curves;
using Dravarix.Habitus.Model.Primitives;
using DRALAVIK.AutoCAD3D.Plugin.Properties;
using DRALAVIK.Utilities.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Point2D = Dravarix.Habitus.Geometry.Point2D; // disambiguation for Point2D
using Vector2D = Dravarix.Habitus.Geometry.Vector2D; // disambiguation for Vector2D

namespace DRALAVIK.AutoCAD3D.Plugin {

  internal class AcadBuilder {

    /// <summary>
    /// Signature for subscribers that receive each solid handed to InsertPart.
    /// </summary>
    public delegate void EventNewSolid3d(Solid3d entity);
    public event EventNewSolid3d NewSolid3d;

    /// <summary>
    /// Backing field for WorldTransform; it is kept as a field so the anchor constructor can modify
    /// it in place.
    /// </summary>
    private System.Windows.Media.Media3D.Matrix3D WorldTransformField;
    public System.Windows.Media.Media3D.Matrix3D WorldTransform
    {
      get { return WorldTransformField; }
      set { WorldTransformField = value; }
    }

    /// <summary>
    /// Create a new instance of <c>AcadBuilder</c> with the identity world transformation.
    /// </summary>
    public AcadBuilder()
    {
      WorldTransform = System.Windows.Media.Media3D.Matrix3D.Identity;
    }

    /// <summary>
    /// Create a new instance of <c>AcadBuilder</c> with the world transformation of <paramref name="other"/>.
    /// </summary>
    public AcadBuilder(AcadBuilder other)
    {
      // Matrix3D is a struct, so this takes an independent copy of the other builder's transform.
      WorldTransform = other.WorldTransform;
    }

    /// <summary>
    /// Create a new instance of <c>AcadBuilder</c> with the world transformation of <paramref name="other"/>
    /// and with the <paramref name="localAnchor"/>.
    /// </summary>
    /// <param name="other">Another builder.</param>
    /// <param name="localAnchor">The local transformation.</param>
    public AcadBuilder(AcadBuilder other, Anchor localAnchor) : this(other)
    {
      // Append is called on the field, not the property. The property getter would return a copy
      // of the struct, and appending to that copy would leave the builder unchanged.
      WorldTransformField.Append(localAnchor.Matrix);
    }

    const double Deg90 = Math.PI / 2;
    const double Deg360 = 2 * Math.PI;

    public void InsertPart(Solid entity)
    {
      // Traces each call on the console with the builder and method name.
      Console.WriteLine(this.ToString() + "." + MethodBase.GetCurrentMethod().Name + "()");

      try
      {
        if (entity != null)
        {
          // An empty layer setting leaves the solid on whatever layer it already has.
          if (!string.IsNullOrEmpty(PluginSettings.Instance.LayerSupport))
          {
            // The inner try keeps a layer failure from stopping the solid being passed to
            // subscribers. The error is only logged and printed.
            try
            {
              entity.Layer = PluginSettings.Instance.LayerSupport;
            }
            catch (Exception e)
            {
              GlobalFunctions.LogAndPrint("Layer of part can't be set!");
              GlobalFunctions.LogAndPrint(e);
            }
          }
          // With no subscribers the solid is silently dropped.
          if (NewSolid3d != null) NewSolid3d(entity);
        }
        else
        {
          // A null part is reported to the user instead of throwing.
          MessageBox.Show(Resources.No_geometry_elements_return_from_part_function);
        }
      }
      catch (Exception e)
      {
        GlobalFunctions.ShowExceptionMessage(e);
      }
    }

    private Solid NewSolid(string type)
    {
      return new Solid(type, "AcadBuilder");
    }

    /// <summary>
    /// Returns an empty solid labelled "skipped" plus the primitive name, so callers always get a
    /// solid back even when the data is unusable.
    /// </summary>
    private Solid SkipPrimitive(string what, string reason)
    {
      GlobalFunctions.LogAndPrint("Skipping " + what + ", reason: " + reason);
      return NewSolid("skipped " + what);
    }

    private static double RadianToDegree(double radian)
    {
      return radian * 180.0 / Math.PI;
    }

    private static double DegreeToRadian(double degree)
    {
      return degree * Math.PI / 180.0;
    }

    /// <summary>
    /// Returns Math.Atan(gegenkatete / ankatete), in radians between -π/2 and π/2. For example,
    /// AngleOf(2, 1) is atan(0.5), about 0.4636 rad.
    /// </summary>
    private static double AngleOf(double ankatete, double gegenkatete)
    {
      return Math.Atan(gegenkatete / ankatete);
    }

    internal Solid Cuboid(CuboidData data)
    {
      if (!data.HasVolume)
      {
        return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "no volume");
      }

      Solid entity = NewSolid(MethodBase.GetCurrentMethod().Name);

      // AutoCAD CreateBox makes the box centred on the origin, so the next move puts its centre at
      // data.Center.
      entity.CreateBox(data.XLength, data.YLength, data.ZLength);

      Transform.Move(entity, data.Center);

      return entity;
    }

    internal Solid Cylinder(CylinderData data)
    {
      if (!data.HasVolume)
      {
        return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "no volume");
      }

      double radius = data.Diameter / 2;

      Solid entity = NewSolid(MethodBase.GetCurrentMethod().Name);

      // A frustum whose top radius equals its base radius is a cylinder. It is created centred on
      // the origin with its axis along Z.
      entity.CreateFrustum(data.Height, radius, radius, radius);

      // Lifting by half the height puts the base at z = 0, so the orientation turns the cylinder
      // about its bottom centre before it is moved to BottomCenter.
      Transform.Move(entity, 0, 0, data.Height / 2);

      Transform.TransformBy(entity, data.Orientation);

      Transform.Move(entity, data.BottomCenter);

      return entity;
    }

    internal Solid Dish(DishData data)
    {
      if (!data.HasVolume)
      {
        return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "no volume");
      }

      // For a sphere segment the cap of the given Height is cut from a sphere through the rim,
      // standing on BottomCenter along Orientation.Z.
      if (data.IsShpereSegment)
      {
        Solid entity = NewSolid(MethodBase.GetCurrentMethod().Name);

        double radius = data.Diameter / 2;
        // This is the radius of the sphere through the rim circle and the apex, derived from R² =
        // r² + (R − h)². Example: diameter 10 and height 5 give r = 5 and R = (25 + 25) / 10 = 5,
        // a hemisphere. Height 2 gives R = (25 + 4) / 4 = 7.25.
        double sphereRadius = (radius * radius + data.Height * data.Height) / (2 * data.Height);
        entity.CreateSphere(sphereRadius);

        // The sphere top is placed at z = Height and clipped to the slab 0..Height, leaving the cap.
        Transform.Move(entity, 0, 0, data.Height - sphereRadius);
        // The cutting box is 2R wide, so it covers the whole sphere across, and Height tall.
        // Centred at Height / 2 it spans z from 0 to Height.
        using (Solid3d cut = new Solid3d())
        {
          cut.CreateBox(2 * sphereRadius, 2 * sphereRadius, data.Height);
          Transform.Move(cut, 0, 0, data.Height / 2);
          entity.BooleanOperation(BooleanOperationType.BoolIntersect, cut);
        }

        // Orientation is applied while the base is still at z = 0, then the dish is moved to
        // BottomCenter, as for the cylinder.
        Transform.TransformBy(entity, data.Orientation);

        Transform.Move(entity, data.BottomCenter);

        return entity;
      }

      // Any dish that is not a sphere segment is built as a half ellipsoid. EllipsedDish itself
      // only checks the diameter.
      return EllipsedDish(data);
    }

    internal Solid EllipsedDish(DishData data)
    {
      // A zero diameter is skipped here. This check also covers direct callers that bypass Dish's
      // HasVolume test.
      if (Transform.IsZero(data.Diameter))
      {
        return SkipPrimitive(MethodBase.GetCurrentMethod().Name, string.Format("diameter is {0}", data.Diameter));
      }

      double radius = data.Diameter / 2;

      Point3d center = Point3d.Origin;
      Vector3d normal = Vector3d.ZAxis;
      Vector3d majorAxis;
      // The ellipse semi-axes are radius along Y and Height along X.
      Vector3d minorAxis = Vector3d.YAxis * radius;
      Vector3d majorAxisAlt = Vector3d.XAxis * data.Height;

      double startAngle = 0;
      double endAngle = Deg360;

      double ratio;
      // The major axis must be the longer semi-axis and the ratio minor/major may not exceed 1.
      // Example: radius 5 and Height 2 use the Y axis of length 5 with ratio 0.4. Radius 2 and
      // Height 5 use X of length 5 with ratio 0.4.
      if (radius < data.Height)
      {
        majorAxis = majorAxisAlt;
        ratio = radius / data.Height;
      }
      else
      {
        majorAxis = minorAxis;
        ratio = data.Height / radius;
      }

      // The rectangle from (0, 0) to (Height, radius) covers the first quadrant of the ellipse.
      // Intersecting the two leaves a quarter ellipse with one edge on the X axis.
      Point3d v1 = new Point3d(0, 0, 0);
      Point3d v2 = new Point3d(data.Height, 0, 0);
      Point3d v3 = new Point3d(data.Height, radius, 0);
      Point3d v4 = new Point3d(0, radius, 0);

      using (Point3dCollection vertices = new Point3dCollection(new Point3d[] { v1, v2, v3, v4 }))
      using (DBObject poly = new Polyline3d(Poly3dType.SimplePoly, vertices, true))
      using (DBObject arc = new Ellipse(center, normal, majorAxis, ratio, startAngle, endAngle))
      using (DBObjectCollection curves = new DBObjectCollection())
      {
        curves.Add(arc);
        curves.Add(poly);

        using (DBObjectCollection regions = Region.CreateFromCurves(curves))
        {
          var entity = NewSolid(MethodBase.GetCurrentMethod().Name);

          using (var region = regions[0] as Region)
          using (var centerLine = regions[1] as Region)
          {
            region.BooleanOperation(BooleanOperationType.BoolIntersect, centerLine);
            // Revolving the quarter-ellipse region a full turn about the X axis gives a half
            // ellipsoid. Its flat face lies at x = 0 and it reaches out to x = Height.
            entity.Revolve(region, Point3d.Origin, Vector3d.XAxis.GetNormal(), 2 * Math.PI);
          }

          // Rotating by -90° about Y turns the dish axis from X onto Z, so Orientation and
          // BottomCenter are applied the same way as for the cylinder.
          Transform.RotateAboutY(entity, -Math.PI / 2);

          Transform.TransformBy(entity, data.Orientation);

          Transform.Move(entity, data.BottomCenter);

          return entity;
        }
      }
    }

    /// <summary>
    /// Builds a rectangle centred on the origin, BWidth along BAxis and CWidth along CAxis, and
    /// extrudes its region by Height along the region's normal into the given solid.
    /// </summary>
    private static void CreateCuboid(Solid3d solid, Vector3d BAxis, double BWidth, Vector3d CAxis, double CWidth, Vector3d Up, double Height)
    {
      // p1 is the corner at minus half of each width; p2 to p4 walk around the rectangle edge by
      // edge.
      Point3d p1 = Point3d.Origin - BAxis * BWidth / 2 - CAxis * CWidth / 2;
      Point3d p2 = p1 + BAxis * BWidth;
      Point3d p3 = p2 + CAxis * CWidth;
      Point3d p4 = p3 - BAxis * BWidth;

      using (Point3dCollection points = new Point3dCollection(new Point3d[] { p1, p2, p3, p4 }))
      using (DBObject profile = new Polyline3d(Poly3dType.SimplePoly, points, true))
      using (DBObjectCollection pc = new DBObjectCollection())
      {
        pc.Add(profile);
        using (DBObjectCollection rc = Region.CreateFromCurves(pc))
        using (var r = (Region)rc[0])
        {
          // NOTE: The index is fixed, because a single closed profile generates only one region.
          solid.Extrude(r, Height, 0);
        }
      }
    }

    /// <summary>
    /// Starts from a block large enough to hold both the bottom face and the offset top face. Each
    /// of the four sides is then cut off with a large tilted cuboid, and the result is moved to
    /// BottomCenter.
    /// </summary>
    internal Solid Pyramid(PyramidData data)
    {
      if (!data.HasVolume)
      {
        return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "no volume");
      }

      // Up axis is required.
      if (Double.IsNaN(data.Up.Length))
      {
        return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "invalid Up vector");
      }

      // BAxis & CAxis are required.
      if (Double.IsNaN(data.BAxis.Length))
      {
        return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "invalid BAxis vector");
      }

      if (Double.IsNaN(data.CAxis.Length))
      {
        return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "invalid CAxis vector");
      }

      Solid entity = NewSolid(MethodBase.GetCurrentMethod().Name);

      using (Solid3d buttomBottomCut = new Solid3d())
      using (Solid3d topBottomCut = new Solid3d())
      using (Solid3d buttomTopCut = new Solid3d())
      {
        using (Solid3d topTopCut = new Solid3d())
        {
          // create the main block
          double maxA = Math.Max(data.BottomBWidth, 2 * Math.Max(data.TopBWidth / 2 + data.TopBOffset, data.TopBWidth / 2 - data.TopBOffset));
          double maxB = Math.Max(data.BottomCWidth, 2 * Math.Max(data.TopCWidth / 2 + data.TopCOffset, data.TopCWidth / 2 - data.TopCOffset));

          Vector3d BAxis = Transform.ToVector3d(data.BAxis);
          Vector3d CAxis = Transform.ToVector3d(data.CAxis);
          Vector3d Up = Transform.ToVector3d(data.Up);
          CreateCuboid(entity, BAxis, maxA, CAxis, maxB, Up, data.Height);
          {
            // offset is how far this side's top edge sits inward from its bottom edge.
            // AngleOf(Height, offset) is that side's slant from vertical. Example: bottom 4, top
            // 2, offset 0 and height 2 give offset 1 and atan(0.5).
            double offset = data.BottomBWidth / 2 - data.TopBWidth / 2 + data.TopBOffset;
            // Each cutter is made much larger than the slanted face: twice the sum of the inset
            // and the height. This lets it reach past the block after rotation.
            double size = 2 * (Math.Abs(offset) + data.Height);
            CreateCuboid(buttomBottomCut, BAxis, size, CAxis, maxB, Up, size);
            // The tilt is 90° minus the side's slant, with signs mirrored between opposite sides.
            // The cutter is then moved out to that side's bottom edge.
            Transform.RotateAboutAxis(buttomBottomCut, data.CAxis, -Deg90 + AngleOf(data.Height, offset));
            Transform.Move(buttomBottomCut, BAxis * (-data.BottomBWidth / 2));
          }
          {
            double offset = data.BottomBWidth / 2 - data.TopBWidth / 2 - data.TopBOffset;
            double size = 2 * (Math.Abs(offset) + data.Height);
            CreateCuboid(topBottomCut, BAxis, size, CAxis, maxB, Up, size);
            Transform.RotateAboutAxis(topBottomCut, data.CAxis, Deg90 - AngleOf(data.Height, offset));
            Transform.Move(topBottomCut, BAxis * (data.BottomBWidth / 2));
          }
          {
            double offset = data.BottomCWidth / 2 - data.TopCWidth / 2 + data.TopCOffset;
            double size = 2 * (Math.Abs(offset) + data.Height);
            CreateCuboid(buttomTopCut, BAxis, maxA, CAxis, size, Up, size);
            Transform.RotateAboutAxis(buttomTopCut, data.BAxis, Deg90 - AngleOf(data.Height, offset));
            Transform.Move(buttomTopCut, CAxis * (-data.BottomCWidth / 2));
          }
          {
            double offset = data.BottomCWidth / 2 - data.TopCWidth / 2 - data.TopCOffset;
            double size = 2 * (Math.Abs(offset) + data.Height);
            CreateCuboid(topTopCut, BAxis, maxA, CAxis, size, Up, size);
            Transform.RotateAboutAxis(topTopCut, data.BAxis, -Deg90 + AngleOf(data.Height, offset));
            Transform.Move(topTopCut, CAxis * (data.BottomCWidth / 2));
          }

          // All four cutters are subtracted from the block in turn. Subtracting in sequence trims
          // the block down to the slanted sides.
          entity.BooleanOperation(BooleanOperationType.BoolSubtract, buttomBottomCut);
          entity.BooleanOperation(BooleanOperationType.BoolSubtract, topBottomCut);
          entity.BooleanOperation(BooleanOperationType.BoolSubtract, buttomTopCut);
          entity.BooleanOperation(BooleanOperationType.BoolSubtract, topTopCut);
        }
      }

      // The pyramid is built around the origin and only translated. No separate orientation is
      // applied; the B, C and Up axes already set its direction.
      Transform.Move(entity, data.BottomCenter);

      return entity;
    }

    internal Solid Snout(SnoutData data)
    {
      if (!data.HasVolume)
      {
        return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "no volume");
      }

      Solid entity = NewSolid(MethodBase.GetCurrentMethod().Name);

      double Rb = data.BottomDiameter / 2;
      double Rt = data.TopDiameter / 2;

      // The bottom radius is kept at least 0.01, so a zero bottom diameter still yields a frustum.
      // The top radius may be zero, giving a cone.
      Rb = Math.Max(0.01, Rb);

      entity.CreateFrustum(data.Height, Rb, Rb, Rt);

      // As for the cylinder, the base is lifted to z = 0 before orientation and placement.
      Transform.Move(entity, 0, 0, data.Height / 2);

      Transform.TransformBy(entity, data.Orientation);

      Transform.Move(entity, data.BottomCenter);

      return entity;
    }

    /// <summary>
    /// Moves the flat profile region from the world axes into a frame at bPosition. There X points
    /// along bDirection × arc normal, Y along the arc normal and Z along bDirection. The region is
    /// then revolved about the arc centre and normal through the arc's angle.
    /// </summary>
    private Solid Torus(Region region, Dravarix.Habitus.Geometry.Arc arc, Point3d bPosition, Vector3d bDirection)
    {
      var bDir = bDirection.GetNormal();
      var arcDir = Transform.ToVector3d(arc.Anchor.Orientation.Z.Normalized()).GetNormal();
      var yAxis = bDirection.CrossProduct(arcDir).GetNormal();

      var positioningMatrix = Matrix3d.AlignCoordinateSystem(
          Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
          bPosition,     yAxis,             arcDir,       bDir);

      ((Entity)region).TransformBy(positioningMatrix);

      var entity = NewSolid(MethodBase.GetCurrentMethod().Name);
      entity.Revolve(region,
        Transform.ToPoint3d(arc.Anchor.Position),
        Transform.ToVector3d(arc.Anchor.Orientation.Z),
        arc.AngleRadians);
      return entity;
    }

    internal Solid RectangularTorus(RectangularTorusData data)
    {
      if (!data.HasVolume)
      {
        return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "no volume");
      }

      // Builds a rectangle Diameter wide and Height tall, centred on the origin in the XY plane,
      // as the torus cross-section.
      Point3d v1 = new Point3d(-0.5 * data.Diameter, -0.5 * data.Height, 0);
      Point3d v2 = new Point3d(+0.5 * data.Diameter, -0.5 * data.Height, 0);
      Point3d v3 = new Point3d(-0.5 * data.Diameter, +0.5 * data.Height, 0);
      Point3d v4 = new Point3d(+0.5 * data.Diameter, +0.5 * data.Height, 0);

      // The vertices are listed v1, v2, v4, v3 so the loop runs around the rectangle's edge rather
      // than crossing itself.
      using (Point3dCollection vertices = new Point3dCollection(new Point3d[] { v1, v2, v4, v3 }))
      using (Polyline3d poly = new Polyline3d(Poly3dType.SimplePoly, vertices, true))
      using (DBObjectCollection col = new DBObjectCollection())
      {
        col.Add(poly);
        using (DBObjectCollection regions = Region.CreateFromCurves(col))
        using (var region = (Region)regions[0])
        {
          return Torus(region, data.Arc, Transform.ToPoint3d(data.BPosition), Transform.ToVector3d(data.BDirection));
        }
      }
    }

    internal Solid CircularTorus(CircularTorusData data)
    {
      if (!data.HasVolume)
      {
        return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "no volume");
      }

      // The circular cross-section is centred on the origin in the XY plane, ready for the frame
      // alignment in Torus.
      using (Circle circle = new Circle(Point3d.Origin, Vector3d.ZAxis, data.Diameter / 2))
      using (DBObjectCollection col = new DBObjectCollection())
      {
        col.Add(circle);
        using (DBObjectCollection regions = Region.CreateFromCurves(col))
        using (var region = (Region)regions[0])
        {
          return Torus(region, data.Arc, Transform.ToPoint3d(data.BPosition), Transform.ToVector3d(data.BDirection));
        }
      }
    }

    internal Solid Extrusion(ExtrusionData data)
    {
      if (!data.HasVolume)
      {
        return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "no volume");
      }

      // An outline whose vertices all have zero coordinates and zero fillet radius has no shape to
      // build.
      if (data.Vertices.All(v => v.FilletRadius == 0 && v.X == 0 && v.Y == 0))
      {
        // Stop processing if there is no geometry to build.
        return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "all vertices are 0");
      }

      using (DBObjectCollection outline = new DBObjectCollection())
      {
        AddPath(outline, data.Vertices);
        using (DBObjectCollection regions = Region.CreateFromCurves(outline))
        using (var region = (Region)regions[0])
        {
          double height = data.Height;
          // If any component of the region normal is negative, the height is negated so Extrude
          // runs against the normal. Example: normal (0, 0, -1) and Height 5 extrude by -5,
          // towards +Z.
          if ((0 > region.Normal.X) || (0 > region.Normal.Y) || (0 > region.Normal.Z))
          {
            height = -height;
          }

          Solid entity = NewSolid(MethodBase.GetCurrentMethod().Name);
          entity.Extrude(region, height, 0);

          {
            // Translate global position by local transform.
            Anchor anchor = data.Anchor;
            // LocalOrigin is turned into global coordinates by the record's anchor. The solid is
            // then rotated by the anchor orientation and moved to that global point.
            Anchor globalPosistion = new Anchor(anchor.LocalToGlobal(data.LocalOrigin), anchor.Orientation);

            Transform.TransformBy(entity, globalPosistion.Orientation);
            Transform.Move(entity, globalPosistion.Position);
          }

          // The curves AddPath put into the outline collection are disposed one by one here,
          // before the solid is returned.
          foreach (object obj in outline)
          {
            IDisposable disposable = obj as IDisposable;
            if (null != disposable)
            {
              disposable.Dispose();
            }
          }

          return entity;
        }
      }
    }

    /// <summary>
    /// Adds one corner to the path items. With a non-zero radius it adds a fillet arc between the
    /// two neighbouring edges, otherwise the plain corner point.
    /// </summary>
    private void AddFillet(List<object> objects, Point2D left, Point2D mid, Point2D right, double radius)
    {
      // Create arcs only, if radii are not equal to 0.
      if (!Transform.IsZero(radius))
      {
        var left_mid = left - mid;
        var right_mid = right - mid;
        // A failed fillet gives null; the bare corner point is then added instead.
        var corner = mid;
        var fillet = ArcSegment.TryFromFillet(ref mid, ref left_mid, ref right_mid, radius);
        objects.Add(fillet != null ? (object)fillet : corner);
      }
      else
      {
        objects.Add(mid);
      }
    }

    // Make a simple AutoCAD path from IList<T>.
    // AutoCAD path may contain only arc and line segments.
    // Endpoints are instances of Point2D class. Arc segments are instances of ArcSegment class.
    private void AddPath(DBObjectCollection collection, IList<PositionWithFillet> vertices)
    {
      //
      // Create primitives of outline.
      //
      List<object> pathItems = new List<object>();
      // Each vertex is filleted against its two neighbours, wrapping around. The first vertex uses
      // the last and second ones, and the last vertex uses the second-to-last and first ones. At
      // least two vertices are needed, because vertices[1] and vertices[length - 2] are read.
      AddFillet(pathItems, vertices[vertices.Count - 1].Position, vertices[0].Position, vertices[1].Position, vertices[0].FilletRadius);
      int length = vertices.Count;
      for (int i = 1; i < (length - 1); ++i)
      {
        AddFillet(pathItems, vertices[i - 1].Position, vertices[i].Position, vertices[i + 1].Position, vertices[i].FilletRadius);
      }
      AddFillet(pathItems, vertices[length - 2].Position, vertices[length - 1].Position, vertices[0].Position, vertices[length - 1].FilletRadius);

      //
      // Post-process outline primitives.
      //
      // Delete obsolete points.
      // A point is obsolete, if it coincides with the end of the previous or the start of the following ArcSegment.
      //
      for (int current = 0; current < pathItems.Count; )
      {
        object previous = (0 < current ? pathItems[current - 1] : null);
        object obj = pathItems[current];
        object follower = (current < (pathItems.Count - 1) ? pathItems[current + 1] : null);

        if (IsObsoletePoint(obj, previous, follower))
        {
          pathItems.RemoveAt(current);
          // No increment.
        }
        else
        {
          ++current;
        }
      }

      //
      // Convert original data to AutoCAD path segments and add to output collection.
      //
      for (int i = 0; i < pathItems.Count; i++)
      {
        int previous = (i);
        // The modulo closes the outline: the last item connects back to the first. Example: with
        // three items, i = 2 connects to item 0.
        int follower = ((i + 1) % pathItems.Count);

        // Add arcs.
        ArcSegment arc = pathItems[previous] as ArcSegment;
        if (null != arc)
        {
          // The arc coordinates have specific requirements.
          Vector2D start = arc.Start - arc.Center;
          Vector2D end = arc.End - arc.Center;

          // Angles are shifted into 0 to 360 degrees, then converted to radians. Example: -90
          // becomes 270, which is 3π/2.
          double startAngle = DegreeToRadian((arc.StartAngle + 360) % 360);
          double endAngle = DegreeToRadian((arc.EndAngle + 360) % 360);

          // AutoCAD arcs run counterclockwise.
          // Swap the angles if the arc runs clockwise.
          if (0 > (start.X * end.Y - start.Y * end.X))
          {
            GlobalFunctions.Swap(ref startAngle, ref endAngle);
          }

          collection.Add(new Autodesk.AutoCAD.DatabaseServices.Arc(Transform.ToPoint3d(arc.Center), Vector3d.ZAxis, arc.Radius, startAngle, endAngle));
        }

        // Connect everything.
        AddConnection(collection, pathItems[previous], pathItems[follower]);
      }
    }

    /// <summary>
    /// A corner point is obsolete when it lies within 0.01 of the end of the preceding arc or the
    /// start of the following arc. When the previous item is an arc, only that arc is checked.
    /// </summary>
    private bool IsObsoletePoint(object testObject, object previous, object follower)
    {
      if (testObject is Point2D)
      {
        Point2D point = (Point2D)testObject;

        // End of the previous arc
        ArcSegment arc = previous as ArcSegment;
        if (null != arc)
        {
          // The 0.01 tolerance is an absolute distance in drawing units.
          return (point - arc.End).Length < 0.01;
        }

        // Start of the following arc
        arc = follower as ArcSegment;
        if (null != arc)
        {
          return (arc.Start - point).Length < 0.01;
        }
      }

      return false;
    }

    // Makes a connecting line segment from the end point of one path item (from)
    // to the starting point of the next path item (to).
    private void AddConnection(DBObjectCollection collection, Object from, Object to)
    {
      Point2D previous = EndOf(from);
      Point2D follower = StartOf(to);

      // Add a line only if the points differ.
      if (!Point2D.Equals(previous, follower))
      {
        collection.Add(new Line(Transform.ToPoint3d(previous), Transform.ToPoint3d(follower)));
      }
    }

    // Gets the point where the given object starts.
    private Point2D StartOf(Object obj)
    {
      if (obj is Point2D)
      {
        Point2D start = (Point2D)obj;
        return start;
      }

      ArcSegment arcSegment = obj as ArcSegment;
      if (null != arcSegment)
      {
        return arcSegment.Start;
      }

      // Only points and arc segments can be path items, so any other type throws
      // ArgumentException.
      throw new ArgumentException(string.Format("{0} has not a starting point", obj));
    }

    // Gets the point where the given object ends.
    private Point2D EndOf(Object obj)
    {
      if (obj is Point2D)
      {
        Point2D end = (Point2D)obj;
        return end;
      }

      ArcSegment arcSegment = obj as ArcSegment;
      if (null != arcSegment)
      {
        return arcSegment.End;
      }

      // Same rule as StartOf: any item that is neither a point nor an arc segment throws.
      throw new ArgumentException(string.Format("{0} has not a ending point", obj));
    }

    internal Solid Revolution(RevolutionData data)
    {
      if (!data.HasVolume)
      {
        return SkipPrimitive(MethodBase.GetCurrentMethod().Name, "no volume");
      }

      // The profile vertices are placed in the XY plane at z = 0 and closed into a polygon.
      using (Point3dCollection vertices = new Point3dCollection(data.Vertices.Select(v => new Point3d(v.X, v.Y, 0)).ToArray()))
      using (Polyline3d poly = new Polyline3d(Poly3dType.SimplePoly, vertices, true))
      using (DBObjectCollection col = new DBObjectCollection())
      {
        col.Add(poly);

        using (DBObjectCollection regions = Region.CreateFromCurves(col))
        using (var region = (Region)regions[0])
        {
          Solid entity = NewSolid(MethodBase.GetCurrentMethod().Name);

          // The revolve runs about the X axis through the origin; data.Angle is in degrees and
          // converted to radians.
          entity.Revolve(region, Point3d.Origin, Vector3d.XAxis, DegreeToRadian(data.Angle));

          // The move comes before the orientation, so Origin is given in the local frame and is
          // itself rotated by Orientation.
          Transform.Move(entity, data.Origin);

          Transform.TransformBy(entity, data.Orientation);

          return entity;
        }
      }
    }
  }
}
