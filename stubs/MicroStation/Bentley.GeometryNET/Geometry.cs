// Stand-in for MicroStation's API (Bentley.GeometryNET curves and solid primitives): only the members this
// product calls; each primitive keeps the values it was built from.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Bentley.DgnPlatformNET")]

namespace Bentley.GeometryNET
{
    public struct DSegment3d
    {
        internal DPoint3d Start, End;
        public DSegment3d(DPoint3d start, DPoint3d end) { Start = start; End = end; }
    }

    public struct DEllipse3d
    {
        internal DPoint3d Center;
        /// <summary>
        /// Only a centre and one radius are kept, so every ellipse here is a circle in the XY
        /// plane; the library's DEllipse3d holds two axis vectors and can lie in any plane.
        /// </summary>
        internal double Radius;
        public Angle StartAngle { get; set; }
        public Angle SweepAngle { get; set; }

        /// <summary>Full circle in the XY plane.</summary>
        public static DEllipse3d FromCenterRadiusXY(DPoint3d center, double radius) =>
            new DEllipse3d { Center = center, Radius = radius, StartAngle = Angle.FromRadians(0), SweepAngle = Angle.FromRadians(2 * Math.PI) };
    }

    public struct DRay3d
    {
        internal DPoint3d Origin;
        internal DVector3d Direction;

        /// <summary>Ray from the first point towards the second.</summary>
        public DRay3d(DPoint3d origin, DPoint3d target) { Origin = origin; Direction = target - origin; }

        public static DRay3d FromOriginAndDirection(DPoint3d origin, DVector3d direction) =>
            new DRay3d { Origin = origin, Direction = direction };
    }

    /// <summary>The points of a closed outline.</summary>
    public class CurveVector : IDisposable
    {
        internal readonly List<DPoint3d> Points;
        internal CurveVector(IEnumerable<DPoint3d> points) { Points = new List<DPoint3d>(points); }
        public void Dispose() { }
    }

    public class SolidPrimitive
    {
        public static SolidPrimitive CreateDgnBox(DgnBoxDetail detail) => detail.Box;
        public static SolidPrimitive CreateDgnExtrusion(DgnExtrusionDetail detail) => detail;
        public static SolidPrimitive CreateDgnRotationalSweep(DgnRotationalSweepDetail detail) => detail;
    }

    public class DgnBox : SolidPrimitive
    {
        internal readonly DPoint3d BaseOrigin, TopOrigin;
        internal readonly DVector3d VectorX, VectorY;
        internal readonly double BaseX, BaseY, TopX, TopY;
        internal readonly bool Capped;

        public DgnBox(DPoint3d baseOrigin, DPoint3d topOrigin, DVector3d vectorX, DVector3d vectorY, double baseX, double baseY, double topX, double topY, bool capped)
        {
            BaseOrigin = baseOrigin; TopOrigin = topOrigin; VectorX = vectorX; VectorY = vectorY;
            BaseX = baseX; BaseY = baseY; TopX = topX; TopY = topY; Capped = capped;
        }
    }

    public class DgnBoxDetail
    {
        internal readonly DgnBox Box;

        public DgnBoxDetail(DPoint3d baseOrigin, DPoint3d topOrigin, DVector3d vectorX, DVector3d vectorY, double baseX, double baseY, double topX, double topY, bool capped)
        {
            Box = new DgnBox(baseOrigin, topOrigin, vectorX, vectorY, baseX, baseY, topX, topY, capped);
        }
    }

    public class DgnCone : SolidPrimitive
    {
        internal readonly DPoint3d BaseCenter, TopCenter;
        internal readonly double BaseRadius, TopRadius;
        internal readonly bool Capped;

        public DgnCone(DPoint3d baseCenter, DPoint3d topCenter, double baseRadius, double topRadius, bool capped)
        {
            BaseCenter = baseCenter; TopCenter = topCenter; BaseRadius = baseRadius; TopRadius = topRadius; Capped = capped;
        }
    }

    public class DgnSphere : SolidPrimitive
    {
        internal readonly DPoint3d Center;
        internal readonly DVector3d VectorX, VectorZ;
        internal readonly double RadiusXY, RadiusZ;
        internal readonly Angle StartLatitude, LatitudeSweep;
        internal readonly bool Capped;

        public DgnSphere(DPoint3d center, DVector3d vectorX, DVector3d vectorZ, double radiusXY, double radiusZ, Angle startLatitude, Angle latitudeSweep, bool capped)
        {
            Center = center; VectorX = vectorX; VectorZ = vectorZ; RadiusXY = radiusXY; RadiusZ = radiusZ;
            StartLatitude = startLatitude; LatitudeSweep = latitudeSweep; Capped = capped;
        }
    }

    public class DgnExtrusionDetail : SolidPrimitive
    {
        internal readonly CurveVector Profile;
        internal readonly DVector3d Extrusion;
        internal readonly bool Capped;

        public DgnExtrusionDetail(CurveVector profile, DVector3d extrusion, bool capped)
        {
            Profile = profile; Extrusion = extrusion; Capped = capped;
        }
    }

    public class DgnRotationalSweepDetail : SolidPrimitive
    {
        internal readonly CurveVector Profile;
        internal readonly DRay3d Axis;
        internal readonly Angle Sweep;
        internal readonly bool Capped;

        public DgnRotationalSweepDetail(CurveVector profile, DRay3d axis, Angle sweep, bool capped)
        {
            Profile = profile; Axis = axis; Sweep = sweep; Capped = capped;
        }
    }
}
