/*
 * Converts primitive data records (cuboid, cylinder, dish, pyramid, snout, tori, extrusion,
 * revolution) into AutoCAD solids, each wrapped in a Solid whose Element is a Graphic. Every
 * primitive is modelled at the origin and then rotated and moved into place. The public primitive
 * methods share one pattern: reject data without volume, get an empty solid from CreateSolid, fill
 * its Graphic in place, and check IsNull after modelling steps. A failure or caught exception
 * becomes a placeholder from SkipPrimitive. InsertPart is the output path; it sets the configured
 * layer and raises NewSolid. Builders made by NewBulder carry a WorldTransform combined from the
 * parent's matrix and a local anchor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Geometry.Curves;
using Dravarix.Habitus.Model.Primitives;
using DRALAVIK.Painter;
using System.Windows.Media.Media3D;
using Exception = System.Exception;
using Solid = DRALAVIK.Painter.Solid;
using Arc = Dravarix.Habitus.Geometry.Arc;

// Indications for StyleCop
#pragma warning disable SA1629  // remove dot in summary texts

namespace DRALAVIK.AutoCAD.Painter {

  /// <summary>
  /// Provides methodes that converts <see cref="Primitive3d"/> to <see cref="Graph3DElement" />
  /// </summary>
  public class Builder : IBuilder {
    /// <summary>
    /// Handler signature for NewSolid; it receives the Solid passed to InsertPart.
    /// </summary>
    public delegate void EventNewSolid(DRALAVIK.Painter.Solid entity);

    /// <summary>
    /// New graph element is made available through this event
    /// </summary>
    public event EventNewSolid NewSolid;

    /// <summary>
    /// Backing field kept apart from the property so the anchor constructor can call Append on it
    /// directly; Matrix3D is a struct, so calling Append through the property getter would change
    /// only a copy.
    /// </summary>
    private Matrix3D worldTransform;

    public Matrix3D WorldTransform {
      get => worldTransform;
      set => worldTransform = value;
    }

    [System.Diagnostics.Conditional("DEBUG")]
    void Log(object o) {
    }

    /// <summary>
    /// A root builder starts with the identity matrix, so it applies no world placement.
    /// </summary>
    public Builder() {
      WorldTransform = Matrix3D.Identity;
    }

    /// <summary>
    /// Matrix3D is a struct, so the parent's matrix is copied by value and later changes to either
    /// builder stay separate.
    /// </summary>
    public Builder(Builder other) {
      WorldTransform = other.WorldTransform;
    }

    /// <summary>
    /// Append multiplies the anchor matrix on the right; in WPF's row-vector convention a point
    /// passes through the parent's matrix first and the anchor's second.
    /// </summary>
    public Builder(Builder other, Anchor localAnchor) : this(other) {
      worldTransform.Append(localAnchor.Matrix);
    }

    public IBuilder NewBulder(Anchor anchor) {
      return new Builder(this, anchor);
    }

    public void InsertPart(DRALAVIK.Painter.Solid entity) {
      System.Console.WriteLine(ToString() + "." + System.Reflection.MethodBase.GetCurrentMethod().Name + "()");
      try {
        // Only entities whose Element is a Graphic are published; a null entity or any other
        // element type shows a message box instead.
        if (entity?.Element is Graphic graphic) {
          // Setting the layer is optional, and a failure there is logged without stopping the
          // event.
          if (!string.IsNullOrEmpty(Settings3D.Instance.LayerSupport)) {
            try {
              graphic.Layer = Settings3D.Instance.LayerSupport;
            } catch (Exception exception) {
              DRALAVIK.Utilities.Logging.Logger.LogAndPrint("Layer of part can't be set!");
              DRALAVIK.Utilities.Logging.Logger.LogAndPrint(exception);
            }
          }
          // Subscribers receive this same Solid instance; with no subscribers nothing further
          // happens.
          NewSolid?.Invoke(entity);
        } else {
          System.Windows.MessageBox.Show("No geometry elements return from part function");
        }
      } catch (Exception e) {
        // Any exception, including one thrown by an event handler, is shown to the user instead of
        // being passed on.
        DRALAVIK.Utilities.Logging.Logger.ShowExceptionMessage(e);
      }
    }

    /// <summary>
    /// Each solid starts as an empty Graphic named after the primitive type, with the fixed source
    /// tag "Builder"; the primitive methods then model into this Graphic.
    /// </summary>
    private Solid CreateSolid(string type) {
      return new Solid(type, "Builder", new Graphic(type, "Builder"), null);
    }


    /// <summary>
    /// Logs the reason and returns an empty placeholder whose type is prefixed with "skipped ",
    /// e.g. "skipped Cuboid", so a failed primitive still yields a Solid.
    /// </summary>
    private Solid SkipPrimitive(string what, string reason) {
      DRALAVIK.Utilities.Logging.Logger.LogAndPrint("Skipping " + what + ", reason: " + reason);
      return CreateSolid("skipped " + what);
    }

    /// <summary>
    /// Radian values of 90° and 360°, used by the rotate and revolve calls.
    /// </summary>
    private const double Deg90 = 90d * System.Math.PI / 180d;
    private const double Deg360 = 360d * System.Math.PI / 180d;

    /// <summary>
    /// Degrees to radians, e.g. 180 gives pi.
    /// </summary>
    private static double DegreeToRadian(double degree) {
      var radian = degree * System.Math.PI / 180.0;
      return radian;
    }

    /// <summary>
    /// Angle in radians whose tangent is gegenkatete/ankatete, e.g. 1 and 1 give pi/4; Atan keeps
    /// it within −pi/2..pi/2.
    /// </summary>
    private static double AngleOf(double ankatete, double gegenkatete) {
      return System.Math.Atan(gegenkatete / ankatete);
    }


    public Solid Cuboid(CuboidData data) {
      try {
        if (!data.HasVolume) 
          return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "no volume");

        Solid solid = CreateSolid(System.Reflection.MethodBase.GetCurrentMethod().Name);
        var g3d = solid.Element as Graphic;
        // CreateBox builds the box centred on the origin, so moving by Center puts its centre in
        // place.
        g3d.CreateBox(data.XLength, data.YLength, data.ZLength);
        if (g3d.IsNull) {
          g3d.Dispose();
          return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "CreateBox did not create volume");
        }

        Transform.Move(g3d, data.Center);

        return solid;

      } catch (Exception e) {
        // The full exception text becomes the skip reason, so it ends up in the log.
        var ex = $"Exception occured:\n{e}";
        return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
      }
    }

    public Solid Cylinder(CylinderData data) {
      try {
        if (!data.HasVolume) 
          return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "no volume");

        var radius = data.Diameter / 2d;
        var solid = CreateSolid(System.Reflection.MethodBase.GetCurrentMethod().Name);
        var g3d = solid.Element as Graphic;
        // Equal base and top radii make the frustum a cylinder; the second and third arguments are
        // the base radii along X and Y.
        g3d.CreateFrustum(data.Height, radius, radius, radius);
        if (g3d.IsNull) {
          g3d.Dispose();
          return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "CreateFrustum did not create volume");
        }

        // The frustum is centred on the origin along Z, so the half-height shift puts its base at
        // z=0. The orientation then acts about the base, and the base is moved to BottomCenter
        // last.
        Transform.Move(g3d, 0, 0, data.Height / 2d);
        Transform.TransformBy(g3d, data.Orientation);
        Transform.Move(g3d, data.BottomCenter);

        return solid;
      } catch (Exception e) {
        var ex = $"Exception occured:\n{e}";
        return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
      }
    }

    public Solid Dish(DishData data) {
      try {
        if (!data.HasVolume) 
          return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "no volume");

        if (data.IsShpereSegment) {
          var solid = CreateSolid(System.Reflection.MethodBase.GetCurrentMethod().Name);
          var g3d = solid.Element as Graphic;
          var r = data.Diameter / 2d;
          // Radius of the sphere through the rim circle and the apex, from r² + (R−h)² = R².
          // Example: diameter 10 and height 5 give r=5 and R=(25+25)/10=5, a hemisphere.
          var sphereRadius = (r * r + data.Height * data.Height) / (2d * data.Height);
          g3d.CreateSphere(sphereRadius);
          if (g3d.IsNull) {
            g3d.Dispose();
            return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "CreateSphere did not create volume");
          }

          // The sphere top is placed at z=Height and clipped to the slab 0..Height, leaving the cap.
          Transform.Move(g3d, Vector3d.ZAxis * (data.Height - sphereRadius));
          // The box spans 2R in X and Y and Height in Z, so it is wide enough to hold the whole
          // cap.
          using var cut = new Solid3d();
          cut.CreateBox(2d * sphereRadius, 2d * sphereRadius, data.Height);
          Transform.Move(cut, Vector3d.ZAxis * (data.Height / 2d));
          // The intersection keeps only the part of the sphere inside the box, changing g3d in
          // place.
          g3d.BooleanOperation(BooleanOperationType.BoolIntersect, cut);
          if (g3d.IsNull) {
            g3d.Dispose();
            return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "intersection of sphere returns null volume");
          }

          // As with the cylinder, the cap is oriented about its base at the origin before moving
          // to BottomCenter.
          Transform.TransformBy(g3d, data.Orientation);
          Transform.Move(g3d, data.BottomCenter);

          return solid;
        } else
          return EllipsedDish(data);

      } catch (Exception e) {
        var ex = $"Exception occured:\n{e}";
        return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
      }
    }

    /// <summary>
    /// The profile is drawn in the XY plane with X as the height direction and Y as the radius,
    /// revolved about X, then turned so that X becomes Z.
    /// </summary>
    internal Solid EllipsedDish(DishData data) {
      try {

        // A zero diameter would give a zero-width rectangle and an ellipse with radius ratio 0, so
        // it is rejected first.
        if (Transform.IsZero(data.Diameter)) {
          return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, $"diameter is {data.Diameter}");
        }

        var r = data.Diameter / 2;

        var center = Point3d.Origin;
        var unitVectorZ = Vector3d.ZAxis;
        var use = Vector3d.YAxis * r;
        var unitVectorX = Vector3d.XAxis * data.Height;

        var startAngle = 0.0;
        var endAngle = Deg360;
        Vector3d majorAxis;
        double ratio;

        // Ellipse expects the longer semi-axis as major axis and a ratio of at most 1. Example:
        // diameter 10 (r=5) and height 2 give a major axis of 5 along Y and a ratio of 0.4; equal
        // values take the else branch with ratio 1, a circle.
        if (r < data.Height) {
          majorAxis = unitVectorX;
          ratio = r / data.Height;
        } else {
          majorAxis = use;
          ratio = data.Height / r;
        }

        // This rectangle covers 0..Height by 0..r, the quarter of the ellipse's box with x and y
        // both non-negative; intersecting the two leaves a quarter-ellipse profile.
        var p1 = new Point3d(0, 0, 0);
        var p2 = new Point3d(data.Height, 0, 0);
        var p3 = new Point3d(data.Height, r, 0);
        var p4 = new Point3d(0, r, 0);

        using var pc = new Point3dCollection(new[] { p1, p2, p3, p4 });
        using DBObject pl = new Polyline3d(Poly3dType.SimplePoly, pc, true);
        using DBObject arc = new Ellipse(center, unitVectorZ, majorAxis, ratio, startAngle, endAngle);

        using var colinput = new DBObjectCollection { arc, pl };

        // Index 0 is taken as the ellipse region and index 1 as the rectangle, following the input
        // order.
        using var coloutput = Region.CreateFromCurves(colinput);
        using var closedArc = coloutput[0] as Region;
        using var closesPl = coloutput[1] as Region;

        closedArc.SetDatabaseDefaults();
        closesPl.SetDatabaseDefaults();
        closedArc.BooleanOperation(BooleanOperationType.BoolIntersect, closesPl);

        var solid = CreateSolid(System.Reflection.MethodBase.GetCurrentMethod().Name);
        var g3d = solid.Element as Graphic;

        // A full turn of the quarter profile about X gives a half-ellipsoid with its flat face at
        // x=0 and its apex at x=Height.
        g3d.Revolve(closedArc, Point3d.Origin, Vector3d.XAxis, Deg360);

        if (g3d.IsNull) {
          g3d.Dispose();
          return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "Revolve did not create volume");
        }

        // A rotation of −90° about Y turns the revolve axis X onto +Z before the orientation and
        // the move.
        Transform.RotateAboutY(g3d, -Deg90);
        Transform.TransformBy(g3d, data.Orientation);
        Transform.Move(g3d, data.BottomCenter);

        return solid;
      } catch (Exception e) {
        var ex = $"Exception occured:\n{e}";
        return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
      }
    }

    /// <summary>
    /// Builds a BWidth by CWidth rectangle centred on the origin in the BAxis/CAxis plane and
    /// extrudes it by Height with no taper into solid.
    /// </summary>
    private static void CreateCuboid(Solid3d solid, Vector3d BAxis, double BWidth, Vector3d CAxis, double CWidth, Vector3d Up, double Height) {

      // Corners walk along B, then C, then back. Example: BWidth 4 and CWidth 2 on X and Y give
      // (−2,−1), (2,−1), (2,1), (−2,1).
      Point3d A0 = Point3d.Origin - BAxis * BWidth / 2 - CAxis * CWidth / 2;
      Point3d A1 = A0 + BAxis * BWidth;
      Point3d A2 = A1 + CAxis * CWidth;
      Point3d A3 = A2 - BAxis * BWidth;


      using var pc = new Point3dCollection(new[] { A0, A1, A2, A3 });
      using DBObject pl1 = new Polyline3d(Poly3dType.SimplePoly, pc, true);

      using var colinput = new DBObjectCollection { pl1 };

      using var colouterput = Region.CreateFromCurves(colinput);
      using var closesPl = (Region) colouterput[0];
      closesPl.SetDatabaseDefaults();
      double neg = 1;
      solid.Extrude(closesPl, neg * Height, 0);
    }

    public Solid Pyramid(PyramidData data) {
      try {
        if (!data.HasVolume) 
          return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "no volume");

        // A NaN length marks an unusable direction vector; each vector is reported with its own
        // reason.
        if (double.IsNaN(data.Up.Length)) 
          return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "invalid Up vector");

        if (double.IsNaN(data.BAxis.Length)) 
          return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "invalid BAxis vector");

        if (double.IsNaN(data.CAxis.Length))  
          return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "invalid CAxis vector");

        var solid = CreateSolid(System.Reflection.MethodBase.GetCurrentMethod().Name);
        var g3d = solid.Element as Graphic;

        using var cut_front = new Solid3d();
        using var cut_back = new Solid3d();
        using var cut_left = new Solid3d();

        // The block must hold both the bottom face and the offset top face, which reaches
        // TopBWidth/2 + |TopBOffset| from the axis. Example: bottom 4, top 2, offset 2 give max(4,
        // 2·max(3, −1)) = 6.
        var BWidth = System.Math.Max(data.BottomBWidth, 2.0 * System.Math.Max(data.TopBWidth / 2 + data.TopBOffset, data.TopBWidth / 2 - data.TopBOffset));
        var CWidth = System.Math.Max(data.BottomCWidth, 2.0 * System.Math.Max(data.TopCWidth / 2 + data.TopCOffset, data.TopCWidth / 2 - data.TopCOffset));

        var BAxis = Transform.ToVector3d(data.BAxis);
        var CAxis = Transform.ToVector3d(data.CAxis);
        var Up = Transform.ToVector3d(data.Up);

        // The pyramid starts as this block of full height; four slanted cutters then trim its
        // sides.
        CreateCuboid(g3d, BAxis, BWidth, CAxis, CWidth, Up, data.Height);
        if (g3d.IsNull) {
          g3d.Dispose();
          return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "CreateCuboid(pyramid,...) did not create volume");
        }
        // xCUT is how far the left side moves inward from bottom to top. The cutter measures
        // 2·(|xCUT|+Height) each way so it still covers the side once tilted. Example: bottom 4,
        // top 2, offset 0 and height 3 give xCUT 1 and lenCUT 8.
        var xCUT = data.BottomBWidth / 2 - data.TopBWidth / 2 + data.TopBOffset;
        var lenCUT = 2 * (System.Math.Abs(xCUT) + data.Height);
        CreateCuboid(cut_left, BAxis, lenCUT, CAxis, CWidth, Up, lenCUT);
        // Tilting by −90° plus atan(xCUT/Height) about CAxis aligns the cutter's face with the
        // slanted side, which is then shifted to the bottom's left edge.
        Transform.RotateAboutAxis(cut_left, data.CAxis, -Deg90 + AngleOf(data.Height, xCUT));
        Transform.Move(cut_left, BAxis * (-data.BottomBWidth / 2));

        using var cut_right = new Solid3d();
        // The right side repeats this with the offset subtracted, the rotation sign reversed and
        // the cutter at +BottomBWidth/2.
        var yCUT = data.BottomBWidth / 2 - data.TopBWidth / 2 - data.TopBOffset;
        var lenCUT2 = 2 * (System.Math.Abs(yCUT) + data.Height);
        CreateCuboid(cut_right, BAxis, lenCUT2, CAxis, CWidth, Up, lenCUT2);
        Transform.RotateAboutAxis(cut_right, data.CAxis, +Deg90 - AngleOf(data.Height, yCUT));
        Transform.Move(cut_right, BAxis * (data.BottomBWidth / 2));

        // Front and back repeat the construction along C, rotating about BAxis and using the full
        // BWidth so they span the block.
        var xCUT2 = data.BottomCWidth / 2 - data.TopCWidth / 2 + data.TopCOffset;
        var lenCUT3 = 2 * (System.Math.Abs(xCUT2) + data.Height);
        CreateCuboid(cut_front, BAxis, BWidth, CAxis, lenCUT3, Up, lenCUT3);
        Transform.RotateAboutAxis(cut_front, data.BAxis, +Deg90 - AngleOf(data.Height, xCUT2));
        Transform.Move(cut_front, CAxis * (-data.BottomCWidth / 2));

        var yCUT2 = data.BottomCWidth / 2 - data.TopCWidth / 2 - data.TopCOffset;
        var lenCUT4 = 2 * (System.Math.Abs(yCUT2) + data.Height);
        CreateCuboid(cut_back, BAxis, BWidth, CAxis, lenCUT4, Up, lenCUT4);
        Transform.RotateAboutAxis(cut_back, data.BAxis, -Deg90 + AngleOf(data.Height, yCUT2));
        Transform.Move(cut_back, CAxis * (data.BottomCWidth / 2));

        // Subtraction order is left, right, front, back; an empty result after any step stops the
        // build with a reason naming that side.
        g3d.BooleanOperation(BooleanOperationType.BoolSubtract, cut_left);
        if (g3d.IsNull) {
          g3d.Dispose();
          cut_front.Dispose();
          cut_back.Dispose();
          cut_right.Dispose();
          return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "subtraction of left returns null volume");
        }
        g3d.BooleanOperation(BooleanOperationType.BoolSubtract, cut_right);
        if (g3d.IsNull) {
          g3d.Dispose();
          cut_front.Dispose();
          cut_back.Dispose();
          return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "subtraction of right returns null volume");
        }
        g3d.BooleanOperation(BooleanOperationType.BoolSubtract, cut_front);
        if (g3d.IsNull) {
          g3d.Dispose();
          cut_back.Dispose();
          return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "subtraction of front returns null volume");
        }
        g3d.BooleanOperation(BooleanOperationType.BoolSubtract, cut_back);
        if (g3d.IsNull) {
          g3d.Dispose();
          return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "subtraction of back returns null volume");
        }

        // Only a move is needed because the block was built directly in the BAxis/CAxis frame.
        Transform.Move(g3d, data.BottomCenter);

        return solid;
      } catch (Exception e) {
        var ex = $"Exception occured:\n{e}";
        return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
      }
    }

    public Solid Snout(SnoutData data) {
      try {
        if (!data.HasVolume) 
          return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "no volume");

        var solid = CreateSolid(System.Reflection.MethodBase.GetCurrentMethod().Name);
        var g3d = solid.Element as Graphic;

        var bottom = data.BottomDiameter / 2;
        var top = data.TopDiameter / 2;

        //  Fehler bei KhUMA_SHELLS::tapper(),
        //  Eingabeparameter sind falsch bzw.
        //  Innendurchmesser größer(gleich)
        //  Außendurchmesser

        bottom = System.Math.Max(0.01, bottom);

        // The clamped base radius goes into both base radii and the top radius is passed
        // unchanged, so a top diameter of 0 gives a pointed cone.
        g3d.CreateFrustum(data.Height, bottom, bottom, top);

        if (g3d.IsNull) {
          g3d.Dispose();
          return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "CreateFrustum did not create a volume");
        }

        // Same placement order as the cylinder: base to z=0, orient, move to BottomCenter.
        Transform.Move(g3d, 0, 0, data.Height /2);
        Transform.TransformBy(g3d, data.Orientation);
        Transform.Move(g3d, data.BottomCenter);

        return solid;
      } catch (Exception e) {
        var ex = $"Exception occured:\n{e}";
        return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
      }
    }

    /// <summary>
    /// Maps the region's X, Y and Z axes to yl, hl and bl at bPosition, so the profile lies in the
    /// plane of yl and the revolve axis hl. It is then revolved about the arc anchor's Z axis by
    /// the arc angle in radians.
    /// </summary>
    private Solid Torus(Region region, Arc arc, Point3d bPosition, Vector3d bDirection) {
      var bl = bDirection.GetNormal();
      var orientationZ = arc.Anchor.Orientation.Z;
      var hl = Transform.ToVector3d(orientationZ.Normalized());
      // yl is perpendicular to both the sweep direction and the axis; bDirection parallel to the
      // axis would make this cross product zero.
      var yl = bDirection.CrossProduct(hl).GetNormal();

      var ml = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, bPosition, yl, hl, bl);
      region.TransformBy(ml);
      
      var solid = CreateSolid(System.Reflection.MethodBase.GetCurrentMethod().Name);
      var g3d = solid.Element as Graphic;

      g3d.Revolve(region, Transform.ToPoint3d(arc.Anchor.Position), Transform.ToVector3d(arc.Anchor.Orientation.Z), arc.AngleRadians);

      return solid;
    }

    public Solid RectangularTorus(RectangularTorusData data) {
      try {
        if (!data.HasVolume) 
          return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "no volume");

        // Rectangle Diameter wide and Height tall, centred on the origin; the order p1, p2, p4, p3
        // goes round the boundary instead of crossing the diagonal.
        var p1 = new Point3d(-0.5 * data.Diameter, -0.5 * data.Height, 0);
        var p2 = new Point3d(0.5 * data.Diameter, -0.5 * data.Height, 0);
        var p3 = new Point3d(-0.5 * data.Diameter, 0.5 * data.Height, 0);
        var p4 = new Point3d(0.5 * data.Diameter, 0.5 * data.Height, 0);


        using var pc = new Point3dCollection(new[] { p1, p2, p4, p3 });
        using var pl = new Polyline3d(Poly3dType.SimplePoly, pc, true);

        using var colinput = new DBObjectCollection {
         pl
        };

        using var coloutput = Region.CreateFromCurves(colinput);
        using var closesPl = (Region) coloutput[0];

        closesPl.SetDatabaseDefaults();

        var solid = Torus(
          closesPl,
          data.Arc,
          Transform.ToPoint3d(data.BPosition),
          Transform.ToVector3d(data.BDirection)
        );

        var g3d = solid.Element as Graphic;
        
        if (g3d.IsNull) {
          g3d.Dispose();
          return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "Torus(region,...) did not create a volume");
        }

        return solid;
      } catch (Exception e) {
        var ex = $"Exception occured:\n{e}";
        return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
      }
    }

    public Solid CircularTorus(CircularTorusData data) {
      try {
        if (!data.HasVolume) 
          return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "no volume");

        // Circular cross-section centred on the origin; Torus moves it to the sweep start and
        // revolves it.
        using var circle = new Autodesk.AutoCAD.DatabaseServices.Circle(Point3d.Origin, Vector3d.ZAxis, data.Diameter / 2);

        using var colinput = new DBObjectCollection {
          circle
        };
        
        using var coloutput = Region.CreateFromCurves(colinput);

        using var userin = (Region) coloutput[0];

        var solid = Torus(
          userin,
          data.Arc,
          Transform.ToPoint3d(data.BPosition),
          Transform.ToVector3d(data.BDirection)
        );

        var g3d = solid.Element as Graphic;

        if (g3d.IsNull) {
          g3d.Dispose();
          return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "Torus(region, ...) did not create volume");
        }

        return solid;

      } catch (Exception e) {
        var ex = $"Exception occured:\n{e}";
        return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
      }
    }

    public Solid Extrusion(ExtrusionData data) {
      try {
        if (!data.HasVolume) 
          return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "no volume");

        // If every vertex is at the origin with no fillet there is no profile, so this case is
        // skipped before any curves are built.
        if (data.Vertices.All(v => (v.FilletRadius == 0) && (v.X == 0) && (v.Y == 0)))
          return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "all vertices are 0");

        using var collection = new DBObjectCollection();        
        // AddPath turns the vertices into lines and arcs in the XY plane; CreateFromCurves joins
        // them, and the first region is used.
        AddPath(collection, data.Vertices);
        using var coloutput = Region.CreateFromCurves(collection);
        using var closesPl = (Region) coloutput[0];
        var height = data.Height;
        // The region normal follows the winding of the outline, so any negative component flips
        // the distance. Example: a clockwise outline gives normal (0,0,−1), so height 5 becomes −5
        // and the solid still grows toward +Z.
        if ((closesPl.Normal.X < 0) || (closesPl.Normal.Y < 0) || (closesPl.Normal.Z < 0)) {
          height = -height;
        }

        var solid = CreateSolid(System.Reflection.MethodBase.GetCurrentMethod().Name);
        var g3d = solid.Element as Graphic;
        g3d.Extrude(closesPl, height, 0);
        
        if (g3d.IsNull) {
          g3d.Dispose();
          return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "Extrude did not create volume");
        }

        // The local origin is converted to global coordinates through the anchor; the solid is
        // oriented at the origin and then moved to that point.
        var t = data.Anchor;
        t = new Anchor(t.LocalToGlobal(data.LocalOrigin), t.Orientation);
        Transform.TransformBy(g3d, t.Orientation);
        Transform.Move(g3d, t.Position);

        // Disposes the lines and arcs that AddPath placed in the collection.
        foreach (var obj in collection) {
          if (obj is System.IDisposable d)
            d.Dispose();
        }

        return solid;

      } catch (Exception e) {
        var ex = $"Exception occured:\n{e}";
        return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
      }
    }

    /// <summary>
    /// With a non-zero radius, TryFromFillet gets the vectors from the corner to both neighbours; a
    /// null result falls back to the plain corner point.
    /// </summary>
    private void AddFillet(List<object> objects, Point2D left, Point2D mid, Point2D right, double radius) {
      if (!Transform.IsZero(radius)) {
        var leftToMid = left - mid;
        var rightToMid = right - mid;
        var arc = ArcSegment.TryFromFillet(ref mid, ref leftToMid, ref rightToMid, radius);
        objects.Add(arc != null ? (object)arc : mid);
      } else {
        objects.Add(mid);
      }

    }

    /// <summary>
    /// Builds the closed outline in three passes: one entry per vertex (point or fillet arc),
    /// removal of points that coincide with an adjacent arc end, then arcs plus connecting lines.
    /// </summary>
    private void AddPath(DBObjectCollection collection, System.Collections.Generic.IList<PositionWithFillet> vertices) {
      var objects = new List<object>();

      // The first and last vertices are handled outside the loop so their neighbours wrap around;
      // at least two vertices are needed, and with exactly two the loop body never runs.
      AddFillet(objects, vertices[vertices.Count - 1].Position, vertices[0].Position, vertices[1].Position, vertices[0].FilletRadius);

      var n = vertices.Count;
      for (var i = 1; i < n - 1; i++) {
        AddFillet(objects, vertices[i - 1].Position, vertices[i].Position, vertices[i + 1].Position, vertices[i].FilletRadius);
      }

      AddFillet(objects, vertices[n - 2].Position, vertices[n - 1].Position, vertices[0].Position, vertices[n - 1].FilletRadius);

      int t = 0;

      // t advances only when nothing is removed, so after a removal the same index is tested again
      // with new neighbours; neighbours do not wrap here.
      while (t < objects.Count) {
        var previous = (0 < t) ? objects[t - 1] : null;
        var testObject = objects[t];
        var following = (t < objects.Count - 1) ? objects[t + 1] : null;

        if (IsObsoletePoint(testObject, previous, following))
          objects.RemoveAt(t);
        else
          ++t;
      }

      // i2 wraps to 0 for the last entry, closing the outline.
      for (var i = 0; i < objects.Count; ++i) {
        var i1 = i;
        var i2 = (i + 1) % objects.Count;
        if (objects[i1] is ArcSegment arc) {
          var startVector = arc.Start - arc.Center;
          var endVector = arc.End - arc.Center;
          // Angles are shifted by 360 and reduced modulo 360 (−90 becomes 270). AutoCAD arcs run
          // counterclockwise, so a negative cross product swaps the angles. Example: start at 90°
          // and end at 0° clockwise becomes 0° to 90°.
          var startAngle = DegreeToRadian((arc.StartAngle + 360) % 360);
          var endAngle = DegreeToRadian((arc.EndAngle + 360) % 360);
          var direction = startVector.X * endVector.Y - startVector.Y * endVector.X;
          if (direction < 0) {
            var temp = startAngle;
            startAngle = endAngle;
            endAngle = temp;
          }
          collection.Add(new Autodesk.AutoCAD.DatabaseServices.Arc(Transform.ToPoint3d(arc.Center), Vector3d.ZAxis, arc.Radius, startAngle, endAngle));
        }
        // A line joins the end of this entry to the start of the next, so each arc is followed by
        // its connector.
        AddConnection(collection, objects[i1], objects[i2]);
      }
    }

    /// <summary>
    /// A point is dropped when it lies within 0.01 of the previous arc's end or of the following
    /// arc's start; if the previous entry is an arc, only that distance decides.
    /// </summary>
    private bool IsObsoletePoint(object testObject, object previous, object following) {
      if (testObject is Point2D p1) {

        if (previous is ArcSegment arc) {
          return (p1 - arc.End).Length < 0.01;
        }

        if (following is ArcSegment arc2) {
          return (arc2.Start - p1).Length < 0.01;
        }
      }

      return false;
    }

    /// <summary>
    /// Nothing is added when the end and the start compare equal, which avoids zero-length lines.
    /// </summary>
    private void AddConnection(DBObjectCollection collection, object from, object to) {
      var start = EndOf(from);
      var end = StartOf(to);

      if (!Point2D.Equals(start, end)) {
        collection.Add(new Autodesk.AutoCAD.DatabaseServices.Line(Transform.ToPoint3d(start), Transform.ToPoint3d(end)));
      }
    }

    /// <summary>
    /// Points start at themselves and arcs at their Start; any other object throws, and the calling
    /// primitive turns that into a skip.
    /// </summary>
    private Point2D StartOf(object obj) {
      if (obj is Point2D p)
        return p;

      if (obj is ArcSegment arc)
        return arc.Start;

      throw new ArgumentException($"{obj} has not a starting point");
    }

    /// <summary>
    /// Points end at themselves and arcs at their End.
    /// </summary>
    private Point2D EndOf(object obj) {
      if (obj is Point2D p)
        return p;

      if (obj is ArcSegment arc)
        return arc.End;

      throw new ArgumentException($"{obj} has not a ending point");
    }

    public Solid Revolution(RevolutionData data) {
      try {
        if (!data.HasVolume) 
          return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "no volume");

        // Vertices become a closed polyline in the XY plane at z=0.
        using var pc2 = new Point3dCollection(data.Vertices.Select(v => new Point3d(v.X, v.Y, 0)).ToArray());
        using var pl = new Polyline3d(Poly3dType.SimplePoly, pc2, true);

        using var collection = new DBObjectCollection { pl };

        using var coloutput = Region.CreateFromCurves(collection);

        using var userin = (Region) coloutput[0];

        var solid = CreateSolid(System.Reflection.MethodBase.GetCurrentMethod().Name);
        var g3d = solid.Element as Graphic;
        // Revolves about the X axis through the origin by data.Angle converted from degrees. The
        // orientation is applied after the move to Origin, so it also acts on that offset.
        g3d.Revolve(userin, Point3d.Origin, Vector3d.XAxis, DegreeToRadian(data.Angle));
        Transform.Move(g3d, data.Origin);
        Transform.TransformBy(g3d, data.Orientation);

        return solid;
      } catch (Exception e) {
        var ex = $"Exception occured:\n{e}";
        return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
      }
    }
  }
}
