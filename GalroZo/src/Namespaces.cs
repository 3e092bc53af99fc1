// The app imports this GalroZo namespace but uses none of its types; a namespace exists only while a type is
// declared in it, so it holds one marker.

namespace GalroZo.Extensions
{
    // Marks the namespace; the extension methods the importing pages call come from Dralenix.App.
    internal static class NamespaceMarker
    {
    }
}
