// The app's pages import these view namespaces of the framework but use no type from them; each holds
// only an internal marker so that the imports resolve.
namespace Dralenix.App.Views
{
    internal static class ViewsNamespace
    {
    }
}

namespace Dralenix.App.Views.Account
{
    internal static class AccountViewsNamespace
    {
    }
}

namespace Dralenix.App.Views.Booking
{
    internal static class BookingViewsNamespace
    {
    }
}

namespace Dralenix.App.Views.Navigation
{
    internal static class NavigationViewsNamespace
    {
    }
}

namespace Dralenix.App.Views.Payment
{
    internal static class PaymentViewsNamespace
    {
    }
}

namespace Dralenix.App.Views.Payments
{
    internal static class PaymentsViewsNamespace
    {
    }
}

namespace Dralenix.App.Views.Track.Lines
{
    internal static class LinesViewsNamespace
    {
    }
}

namespace Dralenix.App.Views.Travel
{
    internal static class TravelViewsNamespace
    {
    }
}
