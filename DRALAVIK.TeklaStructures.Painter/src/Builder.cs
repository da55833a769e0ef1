/*
 * Turns geometric primitive descriptions (cuboids, cylinders, dishes, pyramids, snouts, tori,
 * extrusions, revolutions) into Tekla model parts. Each primitive method first sends degenerate
 * input to SkipPrimitive. Otherwise it builds a Beam, PolyBeam or ContourPlate and sets its
 * profile string from the shared static Profiles, then hands the part to CreateSolid. CreateSolid
 * stamps material, finish and class on the part, inserts it, moves it by an optional local anchor
 * and then by WorldAnchor, and wraps it in a Solid. Sub-builders made by the copy constructors
 * compose their local anchor onto the parent's WorldAnchor, and InsertPart forwards solid
 * collections to NewSolid subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using DRALAVIK.TeklaStructures.Utilities;
using DRALAVIK.Utilities.Logging;
using Tekla.Structures.Catalogs;
using Tekla.Structures.Model;
using Dravarix.Habitus.Geometry;
using static DRALAVIK.TeklaStructures.Painter.Transform;
using Orientation = Dravarix.Habitus.Geometry.Orientation;
using Part = Tekla.Structures.Model.Part;

namespace DRALAVIK.TeklaStructures.Painter
{
    /// <summary>
    /// Low-level functions to create beams and plates in the Tekla model
    /// </summary>
    #region Builder class
    internal class Builder
    {
        /// <summary>
        /// Final placement applied in CreateSolid to every inserted part, after any per-primitive
        /// local anchor. Sub-builders derive their value from the parent's.
        /// </summary>
        public Anchor WorldAnchor { get; set; }

        /// <summary>
        /// Origin and unit axes of the local frame in which the primitive methods lay out parts
        /// before moving them.
        /// </summary>
        private static Point3D Origin           = new Point3D();
        private static Vector3D AxisX           = new Vector3D(1, 0, 0);
        private static Vector3D AxisY           = new Vector3D(0, 1, 0);
        private static Vector3D AxisZ           = new Vector3D(0, 0, 1);
        /// <summary>
        /// Orientation whose X axis is world Z, with Y adjusted from world Y. Beams are built along
        /// local X, so applying this orientation stands them along Z. Cuboid uses it directly,
        /// while Cylinder and Pyramid compose it with their own frame.
        /// </summary>
        private static readonly Anchor AnchorXtoZ = new Anchor(Origin, Orientation.FromXAndAdjustedY(AxisZ, AxisY));

        /// <summary>
        /// Shared by every Builder instance; each constructor calls Initialize on it before any
        /// profile string is requested.
        /// </summary>
        private static readonly Profiles Profiles = new Profiles();

        // Transform's extension methods, called below by their simple names (using static does not bring those in).
        private static Tekla.Structures.Geometry3d.Point ToTekla(Point3D p) => p.ToTekla();
        private static Tekla.Structures.Geometry3d.Point ToTekla(Point2D p) => p.ToTekla();
        private static double ToProfile(double d) => d.ToProfile();
        private static bool IsZero(double d) => d.IsZero();
        /// <summary>
        /// Set to true only when a catalog scan finds the material entry. After that, the getter
        /// skips the catalog entirely.
        /// </summary>
        private bool MatExist = false;
        public string Material
        {
            // Makes sure the model's material catalog holds the entry before its name is used. The
            // scan and any insert happen only while MatExist is false and the catalog connection
            // is up.
            get
            {
                if (!MatExist)
                {
                    CatalogHandler doh = new CatalogHandler();
                    if (doh.GetConnectionStatus())
                    {
                        MaterialItemEnumerator maty = doh.GetMaterialItems();
                        while (maty.MoveNext())
                        {
                            // The first matching entry ends the scan; MatExist stays false if the
                            // enumeration runs out without a match.
                            if (maty.Current.MaterialName == "acc. manu.")
                            {
                                MatExist = true;
                                break;
                            }
                        }
                        // No match was found, so a catalog entry with that exact name is created
                        // before the name is handed to a part.
                        if (!MatExist)
                        {
                            MaterialItem material = new MaterialItem { MaterialName = "acc. manu." };
                            material.Insert();
                        }
                    }
                }
                // The same name is returned whether or not the catalog could be reached or the
                // entry inserted.
                return "acc. manu.";
            }
        }
        /// <summary>
        /// Copied onto every part in CreateSolid; empty unless a caller sets it.
        /// </summary>
        public string Finish { get; set; } = "";

        public delegate void EventNewSolid(IEnumerable<Solid> solids);

        /// <summary>
        /// Occurs when the Builder creates new (possibly aggregated) Solid.
        /// Subscribe to this in order to get generated parts.
        /// </summary>
        public event EventNewSolid NewSolid;

        /// <summary>
        /// Initializes a new Painter.Builder to operate in Tekla model
        /// </summary>
        /// <param name="anchor">
        /// Optional: starting point and orientation for a new set of parts (all parts created with this builder
        /// will be moved to this anchor as the final step). If anchor is null, then the default (0,0,0) is used
        /// </param>
        internal Builder(Anchor anchor)
        {
            // Profiles is static, so this initializes the shared instance that every builder uses.
            Profiles.Initialize();
            // Without an anchor, parts are placed at the world origin with the standard X and Y
            // axes, so the final move in CreateSolid keeps them where they were built.
            WorldAnchor = anchor ?? new Anchor(Origin, Orientation.FromXAndAdjustedY(AxisX, AxisY));
        }

        /// <summary>Copy constructor to create sub-builders</summary>
        internal Builder(Builder other)
        {
            Profiles.Initialize();
            // Only WorldAnchor is taken over. Finish starts empty again and the new instance has
            // no NewSolid subscribers of its own.
            WorldAnchor = other.WorldAnchor;
        }

        /// <summary>Copy constructor to create sub-builders</summary>
        internal Builder(Builder other, Anchor localAnchor) : this(other)
        {
            // The local anchor is read in the parent's frame, so nested sub-builders accumulate
            // their offsets and rotations.
            WorldAnchor = WorldAnchor.LocalToGlobal(localAnchor);
        }

        /// <summary>
        /// Raises NewSolid for an already built set of solids. An exception thrown by a handler is
        /// shown through Logger instead of reaching the caller.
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
        /// Shared finishing step for every primitive: it configures, inserts and places the part
        /// and wraps it in a Solid. A null part, which is how SkipPrimitive calls it, skips all
        /// model work and yields a Solid carrying only the type label.
        /// </summary>
        private Solid CreateSolid(string type, Part part, string className, Anchor anchor = null)
        {
            if (part != null)
            {
                part.Material.MaterialString = Material;
                part.Finish = Finish;
                part.Class = className;
                // If insertion fails or gives no valid identifier, the Solid returned holds no
                // part. The moves below are then never attempted on a part that is not in the
                // model.
                if (!part.Insert())
                {
                    Logger.LogAndPrint($"Cannot insert {type} into the model");
                    return new Solid(type, "Builder");
                }

                if (!part.Identifier.IsValid())
                {
                    Logger.LogAndPrint($"Cannot insert {type} into the model");
                    return new Solid(type, "Builder");
                }

                // The order matters: the local anchor first places the part relative to the
                // builder's frame, and then WorldAnchor carries that frame into the world. A
                // failed move only shows a message box, and the part is still returned in whatever
                // position it reached.
                if (anchor != null)
                    if (!part.Move(anchor))
                        MessageBox.Show($"Failed to move part {part} (type {type})", 
                                         "Builder.CreateSolid()", MessageBoxButton.OK, MessageBoxImage.Hand);
                if (!part.Move(WorldAnchor))
                    MessageBox.Show($"Failed to finally move part {part} (type {type})",
                                     "Builder.CreateSolid()", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            return new Solid(type, "Builder", part);
        }

        /// <summary>
        /// The label becomes "skipped " plus the caller's name, and no part is created.
        /// </summary>
        private Solid SkipPrimitive(string what, string reason)
        {
            return CreateSolid($"skipped {what}", null, string.Empty);
        }

        /// <summary>
        /// Cuboid as a rectangular beam of length ZLength laid along local X, with an XLength by
        /// YLength section. For example, Center z=100 and ZLength=40 give an anchor at z=80; the
        /// beam then runs from z=80 to z=120 once AnchorXtoZ turns X into Z. The anchor carries
        /// only AnchorXtoZ's orientation.
        /// </summary>
        internal Solid Cuboid(Dravarix.Habitus.Model.Primitives.CuboidData data, string className)
        {
            if (!data.HasVolume)
                return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "no volume");

            var cAdjustVector = new Vector3D(0, 0, data.ZLength / 2);
            Tekla.Structures.Geometry3d.Point P1 = ToTekla(Origin);
            Tekla.Structures.Geometry3d.Point P2 = ToTekla(Origin + new Vector3D(data.ZLength, 0, 0));
            double height= 0;
            double depth = 0;
            height = data.XLength;
            depth =  data.YLength;
            Beam beam = new Beam(P1, P2);
            // The section is centred on the axis through both middle settings below, so the anchor
            // point is the centre of the bottom face.
            beam.Profile.ProfileString = Profiles.Rectangle(height, depth);
            beam.Position.Depth = Position.DepthEnum.MIDDLE;
            beam.Position.Plane = Position.PlaneEnum.MIDDLE;

            // For profile strings not starting with "LI", a section taller in depth than in height
            // is rotated to FRONT. RectangularTorus applies the same rule.
            if (!beam.Profile.ProfileString.StartsWith("LI") && height < depth)
            {
                beam.Position.Rotation = Position.RotationEnum.FRONT;
            }
            Anchor anchor = new Anchor( data.Center - cAdjustVector,AnchorXtoZ.Orientation);

            return CreateSolid(System.Reflection.MethodBase.GetCurrentMethod().Name, beam, className,anchor);
        }

        internal Solid Cylinder(Dravarix.Habitus.Model.Primitives.CylinderData data, string className)
        {
            if (!data.HasVolume)
                return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "no volume");

            // Cylinders shorter than 2 units are dropped as well as those without volume.
            if (data.Height < 2)
                return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, $"cylinder height is {data.Height}");

            Tekla.Structures.Geometry3d.Point P1 = ToTekla(Origin);
            Tekla.Structures.Geometry3d.Point P2 = ToTekla(Origin + new Vector3D(data.Height, 0, 0));
            double diameter = data.Diameter;
            Beam beam = new Beam(P1, P2);
            beam.Profile.ProfileString = Profiles.Circle(diameter);
            beam.Position.Depth = Position.DepthEnum.MIDDLE;
            beam.Position.Plane = Position.PlaneEnum.MIDDLE;

            // AnchorXtoZ is composed inside the cylinder's bottom-centre frame, so the beam built
            // along local X ends up along the cylinder's own Z axis.
            Anchor anchor =new Anchor(data.BottomCenter, data.Orientation);
            return CreateSolid(System.Reflection.MethodBase.GetCurrentMethod().Name, beam, className, anchor.LocalToGlobal(AnchorXtoZ));
        }

        internal Solid Dish(Dravarix.Habitus.Model.Primitives.DishData data, string className)
        {
            if (!data.HasVolume)
                return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "no volume");

            // Sphere segments are placed straight between global bottom and top centres, with no
            // local anchor. This is the only path that passes the diameter through ToProfile.
            if (data.IsShpereSegment) // full or half sphere
            {
                Tekla.Structures.Geometry3d.Point P1 = ToTekla(data.BottomCenter);
                Tekla.Structures.Geometry3d.Point P2 = ToTekla(data.TopCenter);
                double diameter = ToProfile(data.Diameter);
                Beam beam = new Beam(P1, P2);
                beam.Profile.ProfileString = Profiles.Sphere(diameter);
                beam.Position.Depth = Position.DepthEnum.MIDDLE;
                beam.Position.Plane = Position.PlaneEnum.MIDDLE;
                return CreateSolid(System.Reflection.MethodBase.GetCurrentMethod().Name, beam, className);
            }
            else
            {
                return EllipsedDish(data, className);
            }
        }
        /// <summary>
        /// Dish that is not a sphere segment, built as a Cap beam and anchored at the bottom centre
        /// with the dish orientation. There is no HasVolume check here; when reached through Dish,
        /// that check has already run.
        /// </summary>
        internal Solid EllipsedDish(Dravarix.Habitus.Model.Primitives.DishData data, string className)
        {
            if (IsZero(data.Diameter))
                return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, $"diameter is {data.Diameter}");

            // The beam runs from +Height to -Height on local Z, so its length is twice the height.
            // For example, Height=50 gives P1 (0,0,50) and P2 (0,0,-50).
            var heightOffset = new Vector3D(0, 0, data.Height);
            Tekla.Structures.Geometry3d.Point P1 = ToTekla(Origin+ heightOffset);
            Tekla.Structures.Geometry3d.Point P2 = ToTekla(Origin- heightOffset);
            double diameter = data.Diameter;
            double height = data.Height;
            Beam beam = new Beam(P1, P2);
            beam.Profile.ProfileString = Profiles.Cap(diameter, height);
            beam.Position.Depth = Position.DepthEnum.MIDDLE;
            beam.Position.Plane = Position.PlaneEnum.MIDDLE;

            Anchor localAnchor = new Anchor(data.BottomCenter, data.Orientation);
            return CreateSolid(System.Reflection.MethodBase.GetCurrentMethod().Name, beam, className, localAnchor);
        }

        internal Solid Pyramid(Dravarix.Habitus.Model.Primitives.PyramidData data, string className)
        {
            if (!data.HasVolume)
                return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "no volume");
            // A NaN length marks an axis vector that cannot orient the part, so the pyramid is
            // skipped.
            if (double.IsNaN(data.Up.Length))
                return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "invalid Up vector");
            if (double.IsNaN(data.BAxis.Length))
                return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "invalid BAxis vector");
            if (double.IsNaN(data.CAxis.Length))
                return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "invalid CAxis vector");

            Tekla.Structures.Geometry3d.Point P1 = ToTekla(Origin);
            Tekla.Structures.Geometry3d.Point P2 = ToTekla(Origin + new Vector3D(data.Height, 0, 0));
            double verticalC = data.BottomCWidth;
            double verticalB = data.BottomBWidth;
            double horizontalC = data.TopCWidth;
            double horizontalB = data.TopBWidth;
            double offSetC = data.TopCOffset;
            double offsetB = data.TopBOffset;
            // A pyramid with zero top B width, no C offset and an unchanged C width has a constant
            // triangular section. It is built as an extrusion instead. The second test is the same
            // case with B and C swapped.
            if (horizontalB == 0 && offSetC == 0 && verticalC == horizontalC)
            {
                return Triangle(data, className);
            }
            if (horizontalC == 0 && offsetB == 0 && verticalB == horizontalB)
            {
                return Triangle(data,  className);
            }
            // General pyramid: the beam runs Height along local X, and AnchorXtoZ composed in the
            // bottom-centre frame stands it along the pyramid's up axis.
            Beam beam = new Beam(P1, P2);
            beam.Profile.ProfileString = Profiles.Pyramid(verticalC, verticalB, horizontalC, horizontalB, offSetC, offsetB);
            beam.Position.Depth = Position.DepthEnum.MIDDLE;
            beam.Position.Plane = Position.PlaneEnum.MIDDLE;
            beam.Position.Rotation = Position.RotationEnum.FRONT;

            Anchor localAnchor = new Anchor(data.BottomCenter, data.Orientation);

            return CreateSolid(System.Reflection.MethodBase.GetCurrentMethod().Name, beam, className, localAnchor.LocalToGlobal(AnchorXtoZ));
        }

        /// <summary>
        /// Some Pyramid are in fact Triangles => Use Extrusion instead
        /// </summary>
        /// <param name="pdata">Pyramid data</param>
        /// <param name="className">Class of the created part</param>
        /// <returns>Solid created</returns>
        private Solid Triangle(Dravarix.Habitus.Model.Primitives.PyramidData pdata,  string className)
        {
            // Builds a triangular extrusion across the pyramid's collapsed direction. It only
            // handles data where a top width is zero and throws otherwise. Pyramid reaches it only
            // after one of its triangle tests has matched.
            Dravarix.Habitus.Model.Primitives.ExtrusionData data;
            
            if (pdata.TopCWidth == 0)
            {
                // Base from -BottomCWidth/2 to +BottomCWidth/2 at height 0, apex at (TopCOffset,
                // Height). For example, width 100, height 60 and offset 10 give (-50,0), (50,0)
                // and (10,60).
                Point2D v0 = new Point2D(-pdata.BottomCWidth / 2, 0);
                Point2D v1 = new Point2D(+pdata.BottomCWidth / 2, 0);
                Point2D v2 = new Point2D(pdata.TopCOffset, pdata.Height);
                // The extrusion origin is moved half of BottomBWidth along BAxis from the bottom
                // centre. BottomBWidth is passed as the extrusion height, with CAxis and Up as the
                // local and global directions.
                Point3D extrusionOrigen = pdata.BottomCenter + pdata.BAxis * (pdata.BottomBWidth / 2.0);
                Vector3D v_local = pdata.CAxis;
                Vector3D v_global = pdata.Up;
                Point3D Center = Origin;
                var PolygonSquare = new List<Dravarix.Habitus.Geometry.Curves.PositionWithFillet>
                {
                    new Dravarix.Habitus.Geometry.Curves.PositionWithFillet(ref v0),
                    new Dravarix.Habitus.Geometry.Curves.PositionWithFillet(ref v1),
                    new Dravarix.Habitus.Geometry.Curves.PositionWithFillet(ref v2)};

                data = new Dravarix.Habitus.Model.Primitives.ExtrusionData(extrusionOrigen, v_local, v_global, Center, pdata.BottomBWidth, PolygonSquare);
            }
            else if (pdata.TopBWidth == 0)
            {
                // Same construction with B and C exchanged: the triangle lies in the B–Up plane
                // and is extruded by BottomCWidth.
                Point2D v0 = new Point2D(-pdata.BottomBWidth / 2, 0);
                Point2D v1 = new Point2D(+pdata.BottomBWidth / 2, 0);
                Point2D v2 = new Point2D(pdata.TopBOffset, pdata.Height);
                Point3D extrusionOrigen = pdata.BottomCenter + pdata.CAxis * (pdata.BottomCWidth / 2.0);
                Vector3D v_local = pdata.BAxis;
                Vector3D v_global = pdata.Up;
                Point3D Center = Origin;
                var PolygonSquare = new List<Dravarix.Habitus.Geometry.Curves.PositionWithFillet>
                {
                    new Dravarix.Habitus.Geometry.Curves.PositionWithFillet(ref v0),
                    new Dravarix.Habitus.Geometry.Curves.PositionWithFillet(ref v1),
                    new Dravarix.Habitus.Geometry.Curves.PositionWithFillet(ref v2)};

                data = new Dravarix.Habitus.Model.Primitives.ExtrusionData(extrusionOrigen, v_local, v_global, Center, pdata.BottomCWidth, PolygonSquare);
            }
            else
            {
                // Neither top width is zero, so the data has no triangular section.
                throw new ArgumentException("pyramid data doesn't form a triangle!");
            }
            return Extrusion(data, className);
        }

        internal Solid Snout(Dravarix.Habitus.Model.Primitives.SnoutData data, string className)
        {
            if (!data.HasVolume)
                return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "no volume");

            // Like sphere segments, snouts are placed directly between global centres without a
            // local anchor. Only the B offset of the top is passed to the profile.
            Tekla.Structures.Geometry3d.Point P1 = ToTekla(data.BottomCenter);
            Tekla.Structures.Geometry3d.Point P2 = ToTekla(data.TopCenter);
            double bottomDiameter = data.BottomDiameter;
            double topDiameter = data.TopDiameter;
            double offset = data.TopBOffset;
            Beam beam = new Beam(P1, P2);
            beam.Profile.ProfileString = Profiles.Snout(bottomDiameter, topDiameter, offset);
            beam.Position.Depth = Position.DepthEnum.MIDDLE;
            beam.Position.Plane = Position.PlaneEnum.MIDDLE;
            return CreateSolid(System.Reflection.MethodBase.GetCurrentMethod().Name, beam, className);
        }

        /// <summary>
        /// Builds an uninserted PolyBeam through A, A−ADirection, B−BDirection and B. The two
        /// middle points carry arc-point chamfers of the torus radius, so the path bends in an arc
        /// between the straight end pieces. Callers set the profile and insert it through
        /// CreateSolid.
        /// </summary>
        private PolyBeam Torus(Point3D APosition, Point3D BPosition, Vector3D ADirection, Vector3D BDirection, double Radius)
        {
            Tekla.Structures.Geometry3d.Point P0 = ToTekla(APosition);
            Tekla.Structures.Geometry3d.Point P1 = ToTekla(APosition - ADirection);
            Tekla.Structures.Geometry3d.Point P2 = ToTekla(BPosition - BDirection);
            Tekla.Structures.Geometry3d.Point P3 = ToTekla(BPosition);
            Chamfer chamfer = new Chamfer(Radius, Radius, Chamfer.ChamferTypeEnum.CHAMFER_ARC_POINT);
            PolyBeam polyBeam = new PolyBeam();

            polyBeam.AddContourPoint(new ContourPoint(P0, null));
            polyBeam.AddContourPoint(new ContourPoint(P1, chamfer));
            polyBeam.AddContourPoint(new ContourPoint(P2, chamfer));
            polyBeam.AddContourPoint(new ContourPoint(P3, null));
            return polyBeam;
        }

        internal Solid RectangularTorus(Dravarix.Habitus.Model.Primitives.RectangularTorusData data, string className)
        {
            if (!data.HasVolume)
                return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "no volume");

            // Frame built from ADirection and the A→B chord, translated to APosition and then
            // inverted. Points passed through s are therefore expressed relative to A, and the
            // torus path is built in that local frame.
            var s = Dravarix.Habitus.Geometry.Orientation.FromXAndAdjustedY(data.ADirection, data.BPosition - data.APosition).RotationMatrix;
            s.Translate(data.APosition - Origin);
            s.Invert();

            PolyBeam torus = Torus(s.Transform(data.APosition),
                      s.Transform(data.BPosition),
                      s.Transform(data.ADirection),
                      s.Transform(data.BDirection),
                      data.Arc.Radius);

            double depth = data.Height;
            double width = data.Diameter;
            // Height is passed as the first dimension and Diameter as the second. The default TOP
            // rotation is replaced by FRONT under the same rule as in Cuboid.
            torus.Profile.ProfileString = Profiles.Rectangle(depth, width);
            torus.Position.Rotation = Position.RotationEnum.TOP;
            if (!torus.Profile.ProfileString.StartsWith("LI") && depth < width)
            {
                torus.Position.Rotation = Position.RotationEnum.FRONT;
            }
            torus.Position.Depth = Position.DepthEnum.MIDDLE;
            torus.Position.Plane = Position.PlaneEnum.MIDDLE;

            // sonderbarerweise muss man die Rotationsmatrix s hier wieder invertieren um die gewünschten Orientierungen zu erreichen
            s.Invert();
            // The anchor returns the locally built torus to APosition. Its axes are local X and Y
            // passed through the re-inverted s.
            Anchor localAnchor = new Anchor(data.APosition, Orientation.FromXAndAdjustedY(s.Transform(AxisX), s.Transform(AxisY)));
            return CreateSolid(System.Reflection.MethodBase.GetCurrentMethod().Name, torus, className,localAnchor);
        }

        internal Solid CircularTorus(Dravarix.Habitus.Model.Primitives.CircularTorusData data, string className)
        {
            if (!data.HasVolume)
                return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "no volume");

            // Circular tori use the global positions and directions as given, with no local
            // anchor; only WorldAnchor moves them.
            PolyBeam torus = Torus(data.APosition, data.BPosition, data.ADirection, data.BDirection, data.Arc.Radius);
            double diameter = data.Diameter;
            torus.Profile.ProfileString = Profiles.Circle(diameter);
            torus.Position.Depth = Position.DepthEnum.MIDDLE;
            torus.Position.Plane = Position.PlaneEnum.MIDDLE;
            return CreateSolid(System.Reflection.MethodBase.GetCurrentMethod().Name, torus, className);
        }

        internal Solid Extrusion(Dravarix.Habitus.Model.Primitives.ExtrusionData data, string className)
        {
            if (!data.HasVolume)
                return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "no volume");

            // A polygon whose vertices all sit at the origin without fillets cannot form a plate,
            // so it is skipped.
            if (data.Vertices.All(v => (v.FilletRadius == 0 && v.X == 0 && v.Y == 0)))
                return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "all vertices are 0");

            ContourPlate plate = new ContourPlate();
            // FRONT depth makes the plate thickness grow to one side of the contour plane rather
            // than being centred on it.
            plate.Position.Depth = Position.DepthEnum.FRONT;
            plate.Position.Rotation = Position.RotationEnum.TOP;

            foreach (var p in data.Vertices)
            {
                Chamfer chamfer = null;
                // The fillet sign selects the corner type: a positive value rounds the corner, a
                // negative value makes an arc of the absolute radius, and zero leaves a sharp
                // corner.
                if (p.FilletRadius > 0)
                {
                    chamfer = new Chamfer(p.FilletRadius, 0, Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING);
                }
                if (p.FilletRadius < 0)
                {
                    chamfer = new Chamfer(-p.FilletRadius, 0, Chamfer.ChamferTypeEnum.CHAMFER_ARC);
                }
                Tekla.Structures.Model.ContourPoint contourPoint = new ContourPoint(ToTekla(p.Position), chamfer);
                plate.AddContourPoint(contourPoint);
            }

            // The extrusion height becomes the plate thickness.
            plate.Profile.ProfileString = Profiles.Plate(data.Height);
            // The contour points are 2D coordinates in the extrusion's own frame. The anchor puts
            // that frame at LocalOrigin, mapped through data.Anchor, with data.Anchor's
            // orientation.
            Anchor localAnchor=new Anchor(data.Anchor.LocalToGlobal(data.LocalOrigin), data.Anchor.Orientation);
            return CreateSolid(System.Reflection.MethodBase.GetCurrentMethod().Name, plate, className, localAnchor);
        }

        internal Solid Revolution(Dravarix.Habitus.Model.Primitives.RevolutionData data, string className)
        {
            if (!data.HasVolume)
                return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "no volume");

            // Every revolution that passes the volume check is returned as a skipped solid, and no
            // part is created.
            return SkipPrimitive(System.Reflection.MethodBase.GetCurrentMethod().Name, "not implemented");
        }
    }
    #endregion
}
