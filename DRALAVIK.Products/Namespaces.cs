// Namespaces the hosts import with nothing used from them; each needs one type to exist.
namespace DRALAVIK.Products.Parameters { internal static class Namespace { } }
namespace DRALAVIK.Products.Plugin { internal static class Namespace { } }
