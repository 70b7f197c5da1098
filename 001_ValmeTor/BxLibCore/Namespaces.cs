// Namespaces of this library that files of the add-on import (e.g. "using BxLibCore.Cache;" in
// BxPPSBSMRP.cs) without using any type from them. A namespace is only visible to other assemblies
// through a type declared in it, so each one holds an internal marker class and nothing else.
namespace BxLibCore.BusinessEntity { internal static class NamespaceMarker { } }
namespace BxLibCore.BusinessEvents { internal static class NamespaceMarker { } }
namespace BxLibCore.BusinessObjects { internal static class NamespaceMarker { } }
namespace BxLibCore.BusinessService { internal static class NamespaceMarker { } }
namespace BxLibCore.BxFoundation { internal static class NamespaceMarker { } }
namespace BxLibCore.Cache { internal static class NamespaceMarker { } }
namespace BxLibCore.Collections { internal static class NamespaceMarker { } }
namespace BxLibCore.Config { internal static class NamespaceMarker { } }
namespace BxLibCore.Constants { internal static class NamespaceMarker { } }
namespace BxLibCore.DB.Query { internal static class NamespaceMarker { } }
namespace BxLibCore.DI { internal static class NamespaceMarker { } }
namespace BxLibCore.DalUtilities { internal static class NamespaceMarker { } }
namespace BxLibCore.DataAccess { internal static class NamespaceMarker { } }
namespace BxLibCore.Dictionary.SBOPreviousState { internal static class NamespaceMarker { } }
namespace BxLibCore.Extensions { internal static class NamespaceMarker { } }
namespace BxLibCore.Localization { internal static class NamespaceMarker { } }
namespace BxLibCore.UI { internal static class NamespaceMarker { } }
namespace BxLibCore.UtilityClasses { internal static class NamespaceMarker { } }
namespace BxLibCore.WindowsForms { internal static class NamespaceMarker { } }

// The framework's string table namespace, imported by five forms (e.g. Frm_Constraint.cs) that take
// every text from BxPPSLocalization.L by its full name.
namespace BxLocalization { internal static class NamespaceMarker { } }
