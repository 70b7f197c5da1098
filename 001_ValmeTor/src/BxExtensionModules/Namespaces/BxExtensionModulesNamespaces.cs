// Sub-namespaces of the extension modules that files of the add-on import; the files use nothing from them
// that exists elsewhere, so each holds only an internal marker.
namespace BxExtensionModules.UIMessageSupport
{
    internal static class NamespaceMarker { }
}

namespace BxExtensionModules.Adapters
{
    internal static class NamespaceMarker { }
}

namespace BxExtensionModules.ExtensionPointProviders
{
    internal static class NamespaceMarker { }
}

namespace BxExtensionModules.Localization
{
    internal static class NamespaceMarker { }
}

namespace BxExtensionModulesInterfaces
{
    internal static class NamespaceMarker { }
}
