// The app imports these GalroZo namespaces but uses none of their types; a namespace exists only while a
// type is declared in it, so each holds one marker.

namespace GalroZo.Native.Abstractions
{
    // Marks the namespace; imported by the booking summary page only.
    internal static class NamespaceMarker
    {
    }
}

namespace GalroZo.Native.Dependency
{
    // Marks the namespace; imported by the booking summary page only.
    internal static class NamespaceMarker
    {
    }
}

namespace GalroZo.Extensions
{
    // Marks the namespace; the extension methods the importing pages call come from Dralenix.App.
    internal static class NamespaceMarker
    {
    }
}

namespace GalroZo.Providers
{
    // Marks the namespace; imported by the booking summary page only.
    internal static class NamespaceMarker
    {
    }
}

namespace GalroZo.Exceptions
{
    // Marks the namespace; imported by the booking summary page only.
    internal static class NamespaceMarker
    {
    }
}

namespace GalroZo.Services
{
    // Marks the namespace; imported by the booking summary page and a vehicle status component.
    internal static class NamespaceMarker
    {
    }
}

namespace GalroZo.Helpers
{
    // Marks the namespace; imported by a booking page only.
    internal static class NamespaceMarker
    {
    }
}

namespace GalroZo.DependencyManagement
{
    // Marks the namespace; imported by a notifications page only.
    internal static class NamespaceMarker
    {
    }
}
