using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Permission = Plugin.Permissions.Abstractions.Permission;
using static FenleNor.PassengerApp.Resources.ApplicationStrings;
using Dralenix.App.TemplateSelectors;
using Dralenix.App.Resources;
using Dralenix.App.Controls;
using FenleNor.PassengerApp.Views.Tickets;

namespace FenleNor.PassengerApp.Views.Tickets
{
    public partial class MyTicketsTabbedPage : CustomTabbedPage { }
}
