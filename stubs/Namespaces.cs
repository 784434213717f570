// Host stand-in: namespaces that the plug-in's files import but that hold no type the plug-in uses.
// A namespace exists in an assembly only through a type, so each holds one internal marker.
namespace Autodesk.AutoCAD.DataExtraction.Internal { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.Internal.Windows { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.Internal.PropertyInspector { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.Internal.DatabaseServices { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.Colors { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.GraphicsInterface { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.ColorSystem.Models { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.DynamicLinkLibraryCustomNS { internal static class NamespaceMarker { } }
namespace AcDxWizard { internal static class NamespaceMarker { } }
