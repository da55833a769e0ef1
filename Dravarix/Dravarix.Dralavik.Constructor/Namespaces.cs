// Namespaces the callers import with nothing used from them; each needs one type to exist.
namespace Dravarix.Dralavik.Constructor.PartFamilies { internal static class Namespace { } }
namespace Dravarix.Dralavik.Constructor.Configuration.ConnectionTypes { internal static class Namespace { } }
namespace Dravarix.Dralavik.Constructor.Configuration.Insulation { internal static class Namespace { } }
namespace Dravarix.Dralavik.Constructor.Configuration.Conditions { internal static class Namespace { } }
namespace Dravarix.Dralavik.Constructor.Concept { internal static class Namespace { } }
namespace Dravarix.Dralavik.Constructor.Generator { internal static class Namespace { } }
namespace Dravarix.Dralavik.Constructor.Solution { internal static class Namespace { } }
namespace Dravarix.Dralavik.Constructor.Geometry { internal static class Namespace { } }
namespace Dravarix.Dralavik.Constructor.Runtime { internal static class Namespace { } }
namespace Dravarix.Core.Types { internal static class Namespace { } }
namespace Dravarix.Core.Message { internal static class Namespace { } }
namespace Dravarix.Constructor.Constants { internal static class Namespace { } }
