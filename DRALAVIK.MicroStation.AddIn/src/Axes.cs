/*
 * Lists the three coordinate axes; by default their values are 0, 1 and 2.
 */
namespace DRALAVIK.MicroStation.AddIn
{
    enum Axes
    {
        xAxis,
        yAxis,
        zAxis
    }
}
