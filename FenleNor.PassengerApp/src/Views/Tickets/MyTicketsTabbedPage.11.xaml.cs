using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Tickets
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MyTicketsTabbedPage : Dralenix.App.Controls.CustomTabbedPage
	{
	}
}
