/*
 * Turns parameter records into Smart3D geometry, one shape per public method (cuboid, cylinder,
 * dish, pyramid, snout, rectangular and circular torus, extrusion, revolution), and wraps each
 * result in a Solid. Each such method first checks HasVolume and, when that fails, returns a
 * placeholder from SkipPrimitive. Otherwise it builds the shape in local coordinates, places it
 * with the record's own orientation and position, and hands it to NewSolid. NewSolid then applies
 * the builder's WorldTransform followed by a 0.001 scale. Extrusion and Revolution first turn
 * filleted 2D vertices into a closed curve through AddPath, AddFillet, AddArc and
 * AddConnectionLine. InsertPart passes finished solids on to NewSolid3d subscribers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Media3D;
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Geometry.Curves;
using Dravarix.Habitus.Model.Primitives;
using Ingr.SP3D.Common.Client.Services;
using Ingr.SP3D.Common.Middle;
using Ingr.SP3D.Common.Middle.Services;
using Vector = Ingr.SP3D.Common.Middle.Vector;


#pragma warning disable IDE0060
// ReSharper disable UnusedVariable
// ReSharper disable UnusedParameter.Global

namespace DRALAVIK.S3D.Content.Support.Symbols.Geometry
{
    using Extensions;

    

    // ReSharper disable once InconsistentNaming
    /// <summary>
    /// Builds Geometries with parameters from HABITUS and functions from Smart3D.
    /// 
    /// The symbol building functions are located in Ingr.SP3D.Common.Middle.Services.SymbolGeometryHelper.
    /// See MSDN Library in Functions for Symbol Creation.
    /// 
    /// Unit = meter.
    /// </summary>
    public class Smart3DGeometryBuilder
    {
        /// <summary>
        /// Starts as identity; the constructors that take an Anchor append that anchor's matrix to
        /// it. Matrix3D is a struct, so any copy read through the property is independent of this
        /// field.
        /// </summary>
        private Matrix3D WorldTransformField = Matrix3D.Identity;

        /// <summary>
        /// Setting this replaces the whole transform, including any anchor matrices appended by the
        /// constructors.
        /// </summary>
        public Matrix3D WorldTransform
        {
            get => WorldTransformField;
            set => WorldTransformField = value;
        }



        // Smart3D geometry comes in mm for some reason, so we need to transform to unit while creating
        private static Vector3D ScaleVector = new Vector3D(ToModelUnits, ToModelUnits, ToModelUnits);

        /// <summary>
        /// Taken from the active working-set connection at construction and shared by copies of the
        /// builder. It is passed to some geometry constructors; others get null or no connection.
        /// </summary>
        protected SP3DConnection CurrentSP3DConnection;

        public delegate void EventNewSolid3d(Solid solid);
        /// <summary>
        /// Raised only by InsertPart, and only for a non-null solid.
        /// </summary>
        public event EventNewSolid3d NewSolid3d;

        
        
        
        /// <summary>
        /// Scales model millimetres to metres, so for example 1500 becomes 1.5.
        /// </summary>
        const double ToModelUnits = 0.001;
        
        /// <summary>
        /// Reads the connection once, when the builder is created; later changes to the active
        /// connection do not reach this builder.
        /// </summary>
        public Smart3DGeometryBuilder() => 
            CurrentSP3DConnection = ClientServiceProvider.WorkingSet.ActiveConnection;

        /// <summary>
        /// Append multiplies the anchor matrix onto the right of the identity, so the world
        /// transform becomes that anchor's matrix.
        /// </summary>
        public Smart3DGeometryBuilder(Anchor localAnchor) : this() 
            => WorldTransformField.Append(localAnchor.Matrix);

        /// <summary>
        /// Copies the transform by value and shares the same connection object. Subscribers to
        /// NewSolid3d are not copied.
        /// </summary>
        public Smart3DGeometryBuilder(Smart3DGeometryBuilder other)
        {
            WorldTransform = other.WorldTransform;
            CurrentSP3DConnection = other.CurrentSP3DConnection;
        }

        /// <summary>
        /// After copying, the new anchor matrix is multiplied onto the right of the copied
        /// transform. Nested builders therefore accumulate one matrix per anchor.
        /// </summary>
        public Smart3DGeometryBuilder(Smart3DGeometryBuilder other, Anchor localAnchor) 
            : this(other) 
            => WorldTransformField.Append(localAnchor.Matrix);

        /// <summary>
        /// The CallerMemberName attribute fills in the caller's name. An explicit argument, as in
        /// RectangularTorus, is returned unchanged.
        /// </summary>
        private static string CurrentMethodName([System.Runtime.CompilerServices.CallerMemberName] string methodName = "") 
            => methodName;


        /// <summary>
        /// Exceptions thrown by a subscriber are shown through GlobalFunctions.ShowExceptionMessage
        /// and are not rethrown. A null solid raises no event.
        /// </summary>
        public void InsertPart(Solid solid, ushort Depth)
        {
             try
             {
                 if (solid != null)
                 {
                     NewSolid3d?.Invoke(solid);
                 }
             }
             catch (Exception e)
             {
                 GlobalFunctions.ShowExceptionMessage(e);
             }
           
        }
        
        /// <summary>
        /// Creates an S3D Solid object from a Geometry3D object.
        /// </summary>
       private Solid NewSolid(
           Ingr.SP3D.Common.Middle.Geometry3d graphic, 
           object data, 
           [System.Runtime.CompilerServices.CallerMemberName] string type = "<Unknown type>", 
           [System.Runtime.CompilerServices.CallerFilePath] string fileName = "", 
           [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = 0)
        {
            // Works on a copy of the world transform, so the scale below never builds up in the
            // builder's own field.
            var mx = WorldTransform;


            // Scale multiplies on the right, so a point goes through the world transform first and
            // is then shrunk. For example, 1000 mm ends up as 1.0.
            mx.Scale(ScaleVector);
            
            if(graphic != null)
                // ReSharper disable once PossibleNullReferenceException
                graphic.Transform(mx.ToMatrix4X4());


            // type defaults to the calling method's name, so a Cylinder call yields a Solid typed
            // "Cylinder". A null graphic is passed through unchanged.
            return new Solid(type, "Smart3DGeometryBuilder", graphic, data);
        }


        /// <summary>
        /// Logs the skip reason and returns a Solid with no geometry, so callers always receive an
        /// object. Called from Cuboid, the Solid's type becomes "SkipPrimitive" and its data
        /// becomes "skipped Cuboid".
        /// </summary>
        Solid SkipPrimitive(string reason, ushort Depth, object GeometryData, [System.Runtime.CompilerServices.CallerMemberName] string what = "...")
        {
            GlobalFunctions.LogAndPrint($"Skipping {what}, reason: {reason}");
            
            GlobalFunctions.LogAndPrint($"Skipping {what}, reason: {reason}");

            return NewSolid(null, $"skipped {what}");
        }
        

        #region Primitive 3D objects
        /// <summary>
        /// Creates a cuboid in the xy-plane.
        /// </summary>
        /// <param name="data">Cuboid parameters as described in HABITUS S3DgeometryClasses.</param>
        /// <returns></returns>
        public Solid Cuboid(CuboidData data, ushort Depth)
        {
            // A record without volume yields the empty placeholder instead of degenerate geometry.
            if (!data.HasVolume)
            { 
                return SkipPrimitive("no volume", Depth, data);
            }

            // Half extents center the box on the origin. For example, lengths 2, 4 and 6 give a
            // base rectangle with corners (±1, ±2, -3).
            var halfX = data.XLength / 2.0;
            var halfY = data.YLength / 2.0;
            var halfZ = data.ZLength / 2.0;

            // The first corner is repeated as the fifth point so the outline is closed.
            var lineString = new LineString3d(new Collection<Position>
                                                {
                                                    new Position(-halfX, -halfY, -halfZ),
                                                    new Position(halfX, -halfY, -halfZ),
                                                    new Position(halfX, halfY, -halfZ),
                                                    new Position(-halfX, halfY, -halfZ),
                                                    new Position(-halfX, -halfY, -halfZ)
                                                });

            var vDirection = new Vector(0.0, 0.0, 1.0);
            // Extrudes the base along +Z by the full Z length, so in that example the box spans z
            // from -3 to 3. surfaceBool set to true asks for a capped solid.
            var result = new Projection3d(lineString, vDirection, data.ZLength, surfaceBool: true);
            
            // The box is built around the origin and only then moved to the record's center.
            result.Move(data.Center);
            
            return NewSolid(result, data);
        }


        /// <summary>
        /// Creates a cylinder with the Y-Axis originating from the center of the bottom 
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public Solid Cylinder(CylinderData data, ushort Depth)
        {
            if (!data.HasVolume)
            { 
                return SkipPrimitive("no volume", Depth, data);
            }

            // A fresh helper per call keeps each shape's orientation and active position separate.
            var sgh = new SymbolGeometryHelper();

            // The frame is set from the record's Z axis and X axis, and the base point is the
            // bottom center. CreateCylinder then works in that frame; a diameter of 0.5, for
            // example, gives radius 0.25.
            sgh.SetOrientation(data.Orientation.Z.ToVector(), data.Orientation.X.ToVector());
            sgh.ActivePosition = data.BottomCenter.ToPosition();

            var height = data.Height;
            var radius = data.Diameter / 2.0;
            // No connection is passed here, unlike the dish creation calls.
            var result = sgh.CreateCylinder(null, radius, height);
            
            return NewSolid(result, data);
        }


        /// <summary>
        /// Creates the dish.
        /// </summary>
        public Solid Dish(DishData data, ushort Depth)
        {
            if (!data.HasVolume)
            {
                return SkipPrimitive("no volume", Depth, data);
            }
            
            var sgh = new SymbolGeometryHelper();

            sgh.SetOrientation(data.Orientation.Z.ToVector(),
                            data.Orientation.X.ToVector());
            sgh.ActivePosition = data.BottomCenter.ToPosition() ;
            
            Revolution3d result;
            // The record selects a spherical dish or an elliptical dish. Both are cast to
            // Revolution3d, so a different returned type throws an InvalidCastException.
            if (data.IsShpereSegment)
            {
                var radius = data.Diameter / 2.0; // radius is half the diameter
                var height = data.Height;

                try
                {
                    // ReSharper disable once PossibleNullReferenceException
                    result = (Revolution3d)sgh.CreateSphericalDish(CurrentSP3DConnection, radius, height);
                }
                catch (Exception)
                {
                    throw;
                }
            }
            else
            {
                var radiusX = data.Diameter / 2.0; // radius is half the diameter
                var height = data.Height;
                // In the elliptical case the second radius and the height both come from
                // data.Height. A dish of diameter 2 and height 0.5 therefore gets radii 1 and 0.5
                // and height 0.5.
                var radiusY = data.Height;

                try
                {
                    // ReSharper disable once PossibleNullReferenceException
                    result = (Revolution3d)sgh.CreateEllipticalDish(CurrentSP3DConnection, radiusX, radiusY, height);
                }
                catch (Exception)
                {
                    throw;
                }
            }

            return NewSolid(result, data);
        }


        /// <summary>
        /// Creates a pyramid...
        /// </summary>
        public Solid Pyramid(PyramidData data, ushort Depth)
        {
            if(!data.HasVolume)
                return SkipPrimitive("no volume", Depth, data);

            try
            {
                var sgh = new SymbolGeometryHelper();
                
                // This helper's frame is built from the X and Y axes, not the Z and X axes used by
                // Cylinder and Dish.
                sgh.SetOrientation(data.Orientation.X.ToVector(), data.Orientation.Y.ToVector());
                sgh.ActivePosition = data.BottomCenter.ToPosition();
                
                bool closed = true;
                Geometry3d pyramid = null;
                
                // A width at or below the distance tolerance is replaced by 1.2 times the
                // tolerance, so each rectangle keeps a size just above that tolerance. For
                // example, a top width of 0 for an apex becomes this small value.
                var infinitesimal = 1.2 * Math3d.DistanceTolerance;
                
                var bottomB = data.BottomBWidth > Math3d.DistanceTolerance ? data.BottomBWidth : infinitesimal;
                var bottomC = data.BottomCWidth > Math3d.DistanceTolerance ? data.BottomCWidth : infinitesimal;
                var topB = data.TopBWidth > Math3d.DistanceTolerance ? data.TopBWidth : infinitesimal;
                var topC = data.TopCWidth > Math3d.DistanceTolerance ? data.TopCWidth : infinitesimal;

                try
                {
                    // The bottom rectangle is centered on the local origin at z = 0. For example,
                    // widths 2 and 1 give corners (±1, ±0.5, 0), with the first corner repeated to
                    // close it.
                    var listBottomRectangle = new List<Position>(5)
                    {
                        new Position(-bottomB / 2, -bottomC / 2, 0), new Position(bottomB / 2, -bottomC / 2, 0),
                        new Position(bottomB / 2, bottomC / 2, 0), new Position(-bottomB / 2, bottomC / 2, 0),
                        new Position(-bottomB / 2, -bottomC / 2, 0)
                    };

                    var bottomRectangle = sgh.CreateLineString(null, listBottomRectangle, closed);

                    
                    var offsetB = data.TopBOffset;
                    var offsetC = data.TopCOffset;
                    var height2 = data.Height;
                    // The top rectangle sits at the full height and is shifted by the offsets. A B
                    // offset of 0.5 with top width 1, for example, spans x from 0 to 1.
                    var listTopRectangle = new List<Position>(5)
                    {
                        new Position(offsetB - topB / 2, offsetC - topC / 2, height2),
                        new Position(offsetB + topB / 2, offsetC - topC / 2, height2),
                        new Position(offsetB + topB / 2, offsetC + topC / 2, height2),
                        new Position(offsetB - topB / 2, offsetC + topC / 2, height2),
                        new Position(offsetB - topB / 2, offsetC - topC / 2, height2),
                    };

                    // Ruled3d joins the top outline to the bottom outline; closed set to true caps
                    // both ends.
                    Ingr.SP3D.Common.Middle.Ruled3d pyr = new Ingr.SP3D.Common.Middle.Ruled3d(sgh.CreateLineString(null, listTopRectangle, closed), bottomRectangle,
                        closed);

                    if (pyr != null)
                    {
                        // The helper's active matrix applies the orientation and bottom center set
                        // above, because the rectangles were built in local coordinates.
                        pyr.Transform(sgh.GetActiveMatrix());
                        pyramid = pyr;
                    }
                    else
                    {
                        throw
                            new CmnException(CmnLocalizer.GetString(461,
                                "Unable to create .NET Object"));
                    }
                }
                catch (CmnException cmnEx)
                {
                    throw cmnEx;
                }
                catch (Exception ex)
                {
                    throw ex;
                }

                return NewSolid(pyramid, data);
            }
            catch (Exception e)
            {
                // Any failure during construction turns into a skipped placeholder, with the
                // exception text included in the logged reason.
                return SkipPrimitive($"SymbolGeometryHelper.CreateNEdgePrismaticTorus failed: {e}", Depth, data);
            }
        }


        /// <summary>
        /// Creates a snout. Its local coordinate system lies on the bottom center
        /// </summary>
        public Solid Snout(SnoutData data , ushort Depth)
        {
            if (!data.HasVolume)
            {
                return SkipPrimitive("no volume", Depth, data);
            }

            // make sure we can build a snout
            var height = (data.TopCenter - data.BottomCenter).Length;
            // Diameters not above 1e-5 are raised to 1e-4, so a pointed end becomes a tiny circle.
            // For example, a top diameter of 0 gives a radius of 0.00005.
            var bottomWidth = data.BottomDiameter > 0.00001 ? data.BottomDiameter : 0.0001;
            var topWidth = data.TopDiameter > 0.00001 ? data.TopDiameter : 0.0001;


            // The height is only the distance between the two centers. The direction comes from
            // the orientation applied later, not from the vector between the centers. The bottom
            // circle faces -Z and the top circle faces +Z.
            var geometry = new Circle3d(new Position(0.0, 0.0, 0.0), new Vector(0.0, 0.0, -1.0),
                bottomWidth / 2.0);
            var topGeometry = new Circle3d(new Position(0, 0, height), new Vector(0.0, 0.0, 1.0), topWidth / 2.0);

            bool closed = true;
            try
            {
                // Ruled3d between the two circles, with closed set to true, gives a capped cone
                // frustum.
                var result = new Ingr.SP3D.Common.Middle.Ruled3d(CurrentSP3DConnection, geometry, topGeometry, closed);
                if (result != null)
                {
                    // Orientation and Position
                    Matrix3D rotationMatrix = data.Orientation.RotationMatrix;

                    Vector3D translateVector = new Vector3D(data.BottomCenter.X, data.BottomCenter.Y,
                        data.BottomCenter.Z);

                    // Identity times the rotation, followed by an appended translation, rotates
                    // the snout about its bottom center and then moves it to data.BottomCenter.
                    var tMatrix3d = Matrix3D.Identity;
                    tMatrix3d *= rotationMatrix;
                    tMatrix3d.Translate(translateVector);

                    result.Transform(tMatrix3d.ToMatrix4X4());
                }

                return NewSolid(result, data);
            }
            catch (Exception e)
            {
                // Errors are logged with the exception message, and a depth of 1 is passed instead
                // of the caller's Depth.
                return SkipPrimitive(e.Message, 1, data);
            }

        }
        #endregion

        #region Helper

        /// <summary>
        /// Creates a torus object from a curve.
        /// </summary>
        /// <param name="Curve">Cicular profile of the torus.</param>
        /// <param name="matrix3D"></param>
        /// <param name="SweepAngle">Sweep angle of the torus.</param>
        /// <returns></returns>
        private Revolution3d Torus(ICurve Curve, Matrix3D matrix3D, double SweepAngle)
        {
            bool reverse = false;
            // A negative angle is swept as its absolute value and mirrored afterwards. A sweep
            // within tolerance of π is then reduced by 0.00001. For example, exactly π becomes π -
            // 0.00001, while 2π is left unchanged.
            if (SweepAngle < 0)
            {
                reverse = true;
                SweepAngle = Math.Abs(SweepAngle);
            }

            // even if Math.Abs(.) logic looks strange it is correct catching small correction values
            SweepAngle -= Math.Abs(SweepAngle - Math.PI) > Math3d.DistanceTolerance ? 0 : 0.00001;

            var axis = new Vector(0, 0, 1);
            var center = new Position();
            // The profile is revolved about the local Z axis through the origin; the final
            // placement comes from the matrix applied below.
            var torus = new Revolution3d(CurrentSP3DConnection, Curve, axis, center, SweepAngle, true);

            // The default Matrix3D is identity, so for a non-negative sweep only matrix3D is
            // applied.
            var mxAnchor = new Matrix3D();

            if (reverse)
            {
                // The WPF Quaternion angle is given in degrees. A 180° turn about X flips the
                // sweep so a negative angle runs the opposite way.
                mxAnchor.Rotate(new Quaternion(new Vector3D(1, 0, 0), 180)); // reverse the direction the torus is defined
            }
            
            // The flip comes first and the anchor matrix second, so mirroring happens in the
            // torus's local frame.
            mxAnchor *= matrix3D;
            torus.Transform(mxAnchor.ToMatrix4X4());
            
            return torus;
        }


        /// <summary>
        /// Creates a rectangular torus.
        /// </summary>
        public Solid RectangularTorus(RectangularTorusData data, ushort Depth)
        {
            if(!data.HasVolume)
                return SkipPrimitive("no volume", Depth, data);

            try
            {
                // The cross-section rectangle lies in the XZ plane, centered at x = arc radius.
                // Diameter is its radial width and Height is its extent along Z.
                var height = data.Height;
                var diameter = data.Diameter;
                var innerRadius = data.Arc.Radius;

                // For example, radius 2, diameter 0.4 and height 0.6 give x from 1.8 to 2.2 and z
                // = ±0.3, with the first corner repeated to close the outline.
                var bottom_far = new Position(innerRadius - 0.5 * diameter, 0, 0.5 * height);
                var top_far = new Position(innerRadius + 0.5 * diameter, 0, 0.5 * height);
                var top_near = new Position(innerRadius + 0.5 * diameter, 0, -0.5 * height);
                var bottom_near = new Position(innerRadius - 0.5 * diameter, 0, -0.5 * height);
                
                Collection<Position> col = new Collection<Position>(new List<Position>(5) {bottom_far, top_far, top_near, bottom_near, bottom_far});
                
                // The connection-taking constructor is used only when a connection exists.
                var csl = CurrentSP3DConnection != null ? new LineString3d(CurrentSP3DConnection, col) : new LineString3d(col);
                if (csl == null)
                    throw new Exception("lineString could not be created from Position collection");

                var lineString = csl;


                // The arc's anchor matrix places the revolved rectangle and the arc's angle in
                // radians sets the sweep.
                var torus = Torus(lineString, data.Arc.Anchor.Matrix, data.Arc.AngleRadians);
                return NewSolid(torus, data);
            }
            catch (Exception ex)
            {
                // The original exception is kept only as text inside the new message, prefixed
                // with the method name.
                throw new Exception($"Error in: {CurrentMethodName("RectangularTorus")}{Environment.NewLine}{ex}");
            }
        }


        /// <summary>
        /// Creates a circular torus.
        /// </summary>
        public Solid CircularTorus(CircularTorusData data, ushort Depth)
        {
            if(!data.HasVolume)
                return SkipPrimitive("no volume", Depth, data);

            // A circle centered at (arc radius, 0, 0) with a +Y normal lies in the XZ plane, so
            // revolving it about Z gives a ring. Radius 1 and diameter 0.2, for example, give a
            // tube from x = 0.9 to 1.1.
            var center = new Position(data.Arc.Radius, 0, 0);
            var normal = new Vector(0, 1, 0);
            var radius = data.Diameter / 2.0;
            var circle = new Circle3d(center, normal, radius);
            
            var torus = Torus(circle, data.Arc.Anchor.Matrix, data.Arc.AngleRadians);
            return NewSolid(torus, data);

        }

        #endregion

        #region Complex 3D objects (Catalog)
        private void AddFillet(List<Object> objects, Point2D left, Point2D mid, Point2D right, double radius)
        {
            // Each vertex adds exactly one entry to objects: either its corner point or a fillet
            // arc.
            if (!radius.IsZero())
            {
                var fromRelative = left - mid;
                var toRelative = right - mid;

                // The arc is fitted between the directions to the two neighbors. If TryFromFillet
                // returns null, the sharp corner point is kept instead.
                var fillet = ArcSegment.TryFromFillet(mid, fromRelative, toRelative, radius);

                objects.Add(fillet != null ? (object)fillet : mid);
            }
            else
            {
                objects.Add(mid);
            }
        }


        private void AddPath(Collection<ICurve> colCurves, IList<PositionWithFillet> vertices)
        {
            var objects = new List<Object>();

            // The first vertex uses the last vertex as its predecessor, and the last vertex uses
            // the first as its successor, so the outline wraps around. At least two vertices are
            // needed, or the indexing fails.
            AddFillet( objects, vertices[vertices.Count - 1].Position,  vertices[0].Position, vertices[1].Position, vertices[0].FilletRadius);
            int count = vertices.Count;
            // Middle vertices use their direct neighbors; with only two vertices this loop does
            // not run.
            for (int index = 1; index < count - 1; index++)
            {
                AddFillet( objects, vertices[index - 1].Position, vertices[index].Position, vertices[index + 1].Position, vertices[index].FilletRadius);
            }
            AddFillet(objects, vertices[count - 2].Position, vertices[count - 1].Position, vertices[0].Position, vertices[count - 1].FilletRadius);

            // For each entry, its arc is emitted first, then a line from its end to the next
            // entry's start. The modulo links the last entry back to the first, closing the path.
            // A square without fillets, for example, yields four lines.
            for (int i = 0; i < objects.Count; i++)
            {
                int first = i;
                int second = (i + 1) % objects.Count;

                if ( objects[first] is ArcSegment arcSeg)
                {
                    AddArc(colCurves, arcSeg);
                }

                // Lines attach to the ArcSegment's own Start and End; the swap inside AddArc does
                // not affect them.
                AddConnectionLine(colCurves, objects[first], objects[second]);
            }
        }


        /// <summary>
        /// For example, 90 becomes π/2.
        /// </summary>
        private static double DegreeToRadian(double degree) => degree * Math.PI / 180.0;


        private void AddArc(Collection<ICurve> colCurves, ArcSegment arc)
        {
            Position spCenter = arc.Center.ToPosition();
            
            Position spSrartPoint = arc.Start.ToPosition();
            Position spEndPoint = arc.End.ToPosition();
            
            // The sign of the 2D cross product of the start and end vectors tells the turn
            // direction. For example, start (1,0) and end (0,-1) give -1, so the points are
            // swapped and the arc goes counterclockwise around +Z.
            var vecStart = arc.Start - arc.Center;
            var vecEnd = arc.End - arc.Center;

            // clockwise arc?
            if ((vecStart.X * vecEnd.Y - vecStart.Y * vecEnd.X) < 0)
            {
                GlobalFunctions.Swap(ref spSrartPoint, ref spEndPoint);
            }

            var normal = new Vector(0, 0, 1);
            // The arc is built in the XY plane with a +Z normal, the same plane as the connecting
            // lines.
            var newArc3d = new Ingr.SP3D.Common.Middle.Arc3d(spCenter, normal, spSrartPoint, spEndPoint);

            colCurves.Add(newArc3d);
        }


        private void AddConnectionLine(Collection<ICurve> colCurves, object from, object to)
        {
            Point2D sourcePoint = EndOf(from);
            Point2D targetPoint = StartOf(to);
            
            // When an entry's end already equals the next entry's start, no zero-length line is
            // added.
            if (!Point2D.Equals(sourcePoint, targetPoint))
            {
                var line = new Ingr.SP3D.Common.Middle.Line3d(new Position(sourcePoint.X, sourcePoint.Y, 0),
                    new Position(targetPoint.X, targetPoint.Y, 0));

                colCurves.Add(line);
            }
        }
        

        private Point2D StartOf(Object obj)
        {
            // A plain corner point serves as both start and end. Any type other than Point2D or
            // ArcSegment throws.
            if (obj is Point2D)
                    return (Point2D)obj;

            if (obj is ArcSegment arc)
                return arc.Start;


            throw new ArgumentException($"{obj} has not a starting point");
        }


        private Point2D EndOf(Object obj)
        {
            if (obj is Point2D)
                return (Point2D)obj;

            if (obj is ArcSegment arc)
                return arc.End;


            throw new ArgumentException($"{obj} has not a ending point");
        }



        /// <summary>
        /// PadRight on an empty string yields n spaces.
        /// </summary>
        string nSpaces(int n) => "".PadRight(n);
        /// <summary>
        /// Prefixes every line with n spaces. For example, "a" and "b" on two lines with n = 2
        /// become "  a" and "  b".
        /// </summary>
        string IndentedString(string s, int n) => (nSpaces(n) + s).Replace(Environment.NewLine, Environment.NewLine + nSpaces(n));

        static bool AreCollinear(IList<PositionWithFillet> Verticies)
        {
            // Any fillet adds an arc, which gives area, so the vertices are then never treated as
            // collinear.
            if (Verticies.Any(p => p.FilletRadius != 0))
                return false;
         
            // remove duplicate vertices
            var assert_not_doubled = 
                Verticies.GroupBy(
                            p => (p.X, p.Y))
                    .Select(g=>g.First())
                    .ToList();
            
            // Duplicates are matched on exact X and Y with the first kept, so fewer than three
            // distinct points cannot enclose area.
            if (assert_not_doubled.Count < 3)
                return true;        // fewer than three distinct vertices

            var p1              = assert_not_doubled[0];
            var p2              = assert_not_doubled[1];

            // Every remaining point must have a cross product with the first edge below 1e-9 in
            // absolute value. For example, (0,0), (1,1), (2,2) give 1·2 − 2·1 = 0, so they count
            // as collinear. The limit is absolute and does not scale with size.
            return assert_not_doubled
                  .Skip(2)
                  .All(p => Math.Abs((p2.Y - p1.Y) * (p.X - p1.X) - (p.Y - p1.Y) * (p2.X - p1.X)) < 1.0e-9);
        }

        /// <summary>
        /// Creates an extrusion object.
        /// </summary>
        public Solid Extrusion(ExtrusionData data, ushort Depth)
        {
            if(!data.HasVolume)
                return SkipPrimitive("no volume", Depth, data);

            // Vertices that all sit at the origin with no fillet describe no profile.
            if(data.Vertices.All(v => v.FilletRadius == 0.0 && v.X == 0.0 && v.Y == 0.0)) {
                return SkipPrimitive( "all vertices are 0", Depth, data);
            }
            
            if(AreCollinear(data.Vertices))
                return SkipPrimitive( "all vertices are on one line, no surface creation possible", Depth, data);



            var objects = new Collection<ICurve>();

            // Builds the closed outline in the XY plane from the vertices and fillets.
            AddPath(objects, data.Vertices);

            var projectionCurve = new ComplexString3d(objects);

            var closed = true;
            var height = data.Height;
            var projectionVector = new Vector(0, 0, 1);
            // The profile is extruded along +Z by the height; closed set to true caps both ends.
            var extrusion = new Projection3d(CurrentSP3DConnection, projectionCurve, projectionVector, height, closed);

       // The translation to LocalOrigin comes first, then the anchor rotation, then the move to
       // APosition. The local origin is therefore rotated along with the profile.
       var mx = new Matrix3D();
            mx.Translate(new Vector3D( data.LocalOrigin.X, data.LocalOrigin.Y, data.LocalOrigin.Z ));
            mx *= data.Anchor.Orientation.RotationMatrix;
            mx.Translate(new Vector3D(data.APosition.X, data.APosition.Y, data.APosition.Z));
            
            extrusion.Transform(mx.ToMatrix4X4());

            return NewSolid(extrusion, data);
        }

        /// <summary>
        /// Creates a revolution object.
        /// </summary>
        public Solid Revolution(RevolutionData data, ushort Depth)
        {
            if(!data.HasVolume)
                return SkipPrimitive( "no volume", Depth, data);

            var objects = new Collection<ICurve>();

            // No collinearity or all-at-origin check is made here, unlike Extrusion.
            AddPath(objects, data.Vertices );

            ComplexString3d profileCurve = new ComplexString3d(objects);
            
            // The profile is moved to Origin and then rotated. Torus revolves it about local Z
            // before this placement.
            var mx = new Matrix3D();

            mx.Translate(new Vector3D( data.Origin.X, data.Origin.Y, data.Origin.Z ));
            mx *= data.Orientation.RotationMatrix;

            // The angle is converted from degrees. For example, 90 becomes π/2, and -90 is swept
            // as π/2 and then mirrored.
            var torus = Torus(profileCurve, mx, data.Angle * PiOver180);
            return NewSolid(torus, data);
        }

        /// <summary>
        /// Roughly 0.01745 radians per degree.
        /// </summary>
        private static readonly double PiOver180 = Math.PI / 180.0;
        #endregion


    }
}
