using Dralenix.App.Location;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.Views.Bookings
{
	public partial class ChoosquameNoForBookingPage : ContentPage
	{
	}
}
