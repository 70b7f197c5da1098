// Namespaces that files of the business services import but that declare nothing the files use;
// each holds only an internal marker.
namespace ValmeTor.Configuration
{
    internal static class NamespaceMarker { }
}
