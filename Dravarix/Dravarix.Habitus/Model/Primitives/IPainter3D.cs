using System;
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Geometry.Curves;

namespace Dravarix.Habitus.Model.Primitives
{
    /// <summary>What a construction draws through; each host implements it (coordinates in mm).</summary>
    public interface IPainter3D
    {
        int DrawingLevel { get; set; }
        string ColorName { get; set; }
        string SurfaceMapName { get; set; }
        string CurrentConstructionName { get; set; }

        void AddCuboid(CuboidData data);
        void AddCylinder(CylinderData data);
        void AddDish(DishData data);
        void AddPyramid(PyramidData data);
        void AddSnout(SnoutData data);
        void AddRectangularTorus(RectangularTorusData data);
        void AddCircularTorus(CircularTorusData data);
        void AddExtrusion(ExtrusionData data);
        void AddRevolution(RevolutionData data);

        void AddBoxing(Spine spine, BoxingData data);
        void AddTubing(Spine spine, TubingData data);
        void AddRectangleAlongSpine(Spine spine, RectangleForSpineData data);
        void AddAnnulusAlongSpine(Spine spine, AnnulusForSpineData data);
        void AddProfileAlongSpine(Spine spine, ProfileForSpineData data);

        /// <summary>A painter for the body to cut from (first) and the bodies cut away (all later ones).</summary>
        ISubPainter3D BeginDifference();
        /// <summary>A painter whose primitives are placed by anchor; they reach the host when it is disposed.</summary>
        ISubPainter3D BeginGroup(Anchor anchor);

        /// <summary>The library reports a primitive it could not evaluate.</summary>
        void LogEvaluationFailure(AnyPrimitive source);
        /// <summary>The library reports a primitive it leaves out.</summary>
        void SkipPrimitive(AnyPrimitive source);
    }

    public interface ISubPainter3D : IPainter3D, IDisposable
    {
    }

    /// <summary>Base of every primitive's data.</summary>
    public abstract class AnyPrimitive
    {
        public abstract bool HasVolume { get; }

        public override string ToString() => GetType().Name;
    }
}
