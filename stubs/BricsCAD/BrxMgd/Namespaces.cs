// Stand-in for BricsCAD's .NET API: namespaces that the plug-in imports without using a member of them.
namespace Bricscad.PlottingServices { internal static class NamespaceMarker { } }
namespace Bricscad.Runtime { internal static class NamespaceMarker { } }
namespace Bricscad.DatabaseServices { internal static class NamespaceMarker { } }
