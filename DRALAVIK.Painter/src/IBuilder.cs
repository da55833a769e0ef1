/*
 * Contract that turns each primitive data record into a Solid and may return null. NewBulder gives
 * a builder for an anchor, which Painter's groups draw through.
 */
using Dravarix.Habitus.Geometry;
using Dravarix.Habitus.Model.Primitives;

namespace DRALAVIK.Painter
{

    public interface IBuilder
    {
        IBuilder NewBulder(Anchor anchor);
        Solid? Cuboid(CuboidData data);
        Solid? Cylinder(CylinderData data);
        Solid? Dish(DishData data);
        Solid? Pyramid(PyramidData data);
        Solid? Snout(SnoutData data);
        Solid? RectangularTorus(RectangularTorusData data);
        Solid? CircularTorus(CircularTorusData data);
        Solid? Extrusion(ExtrusionData data);
        Solid? Revolution(RevolutionData data);
    }
}
