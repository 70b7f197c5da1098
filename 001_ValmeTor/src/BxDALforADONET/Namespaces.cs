// Namespaces of the data layer that the add-on's files import; their types live in the parent namespaces.
namespace BxDALforADONET.BxMRP { internal static class NamespaceMarker { } }
namespace BxDALforADONET.BxDALforADONET_BxPPSDataSet { internal static class NamespaceMarker { } }
namespace BxDALforADONET.TDBAdapters { internal static class NamespaceMarker { } }
namespace BxDALInterfaces.BLLModuleInterfaces { internal static class NamespaceMarker { } }
namespace BxDALInterfaces.DataObjects { internal static class NamespaceMarker { } }
namespace BxDALforSBODIAPI.DatabaseStructure { internal static class NamespaceMarker { } }
namespace ValmeTor.BusinessLogicLayer { internal static class NamespaceMarker { } }
