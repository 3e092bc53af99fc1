// The app imports these view model namespaces but uses none of their types; a namespace exists only
// while a type is declared in it, so each holds one marker.

namespace Dralenix.App.ViewModels.Service
{
    // Marks the namespace; imported by the nearby-stops page only.
    internal static class NamespaceMarker
    {
    }
}

namespace Dralenix.App.ViewModels.Journey
{
    // Marks the namespace; imported by the profile component only.
    internal static class NamespaceMarker
    {
    }
}
