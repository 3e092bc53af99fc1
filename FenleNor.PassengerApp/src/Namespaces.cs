// The app imports these of its own namespaces but uses none of their types; a namespace exists only
// while a type is declared in it, so each holds one marker.

namespace FenleNor.PassengerApp.Extensions
{
    // Marks the namespace; imported by the accessibility needs registration page only.
    internal static class AppExtensionsNamespaceMarker
    {
    }
}

namespace FenleNor.PassengerApp.ViewModels.Notification
{
    // Marks the namespace; imported by the booking view model only.
    internal static class NotificationViewModelsNamespaceMarker
    {
    }
}

namespace FenleNor.PassengerApp.ViewModels.Travel
{
    // Marks the namespace; imported by the booking view model only.
    internal static class TravelViewModelsNamespaceMarker
    {
    }
}
