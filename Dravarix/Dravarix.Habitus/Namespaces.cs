// Namespaces the callers import with nothing used from them; each needs one type to exist.
namespace Dravarix.Habitus.Model.Math
{
    internal static class Namespace { }
}

namespace Dravarix.Habitus.Structures
{
    internal static class Namespace { }
}

namespace Dravarix.Habitus.Geobuilder.FreeForm
{
    internal static class Namespace { }
}
