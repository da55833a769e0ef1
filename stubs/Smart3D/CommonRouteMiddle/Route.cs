// Stand-in for the Smart 3D API (CommonRouteMiddle.dll, Ingr.SP3D.Route.Middle): route objects.
using Ingr.SP3D.Common.Middle;

namespace Ingr.SP3D.Route.Middle
{
    public class RouteFeature : BusinessObject { }

    public class PipeRun : BusinessObject { }
}
