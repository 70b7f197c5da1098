// Namespaces of the business logic that the add-on's files import; the module's classes are in
// BxPPSBLLModules itself.
namespace BxPPSBLLModules.ApplicationClasses { internal static class NamespaceMarker { } }
namespace BxPPSBLLModules.ApplicationClasses.MRP { internal static class NamespaceMarker { } }
namespace BxPPSBLLModules.BLLInterfaces { internal static class NamespaceMarker { } }
namespace BxPPSBLLModules.BLLModuleCommon { internal static class NamespaceMarker { } }
namespace BxPPSBLLModules.BLLModules { internal static class NamespaceMarker { } }
namespace BxPPSBLLModules.Extensions { internal static class NamespaceMarker { } }
namespace BxPPSBLLModules.MaCC { internal static class NamespaceMarker { } }
namespace BxPPSBLLModules.Manufacturing { internal static class NamespaceMarker { } }
namespace BxPPSBLLModules.ModulesDinParameters { internal static class NamespaceMarker { } }
namespace BxPPSBLLModules.QueryParamClasses { internal static class NamespaceMarker { } }
namespace BxPPSBLLModules.Scheduling { internal static class NamespaceMarker { } }
