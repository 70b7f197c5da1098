namespace BxPPSResources.UIResources
{
    // The namespace of the add-on's UI resources, which forms import; the add-on's pictures are
    // files beside the add-on (BLL module PICPATH_* paths), so it declares nothing the forms use.
    internal static class UIResourcesNamespace
    {
    }
}
