// Stands in for FFImageLoading.Transformations: the image transformations. Only the namespace is
// imported by the app; the stand-in holds no transformation.
namespace FFImageLoading.Transformations
{
    // Marks the namespace; the app imports it but uses none of its types.
    internal static class NamespaceMarker
    {
    }
}
