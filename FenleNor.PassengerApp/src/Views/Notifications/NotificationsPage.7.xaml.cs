using Dralenix.App.Components;
using Dralenix.App.Controls;
using Dralenix.App.Extensions;
using Dralenix.App.Resources;
using Dralenix.App.Tasks;
using Dralenix.App.Views.Navigation;
using Dralenix.Notifications;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Notifications {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NotificationsPage : ContentPage {
	}
}
