/*
 * Shows recent notifications and opens a page chosen by a tapped item's type and event. The
 * constructor creates the view model with IsLoading set, and OnAppearing treats that flag as the
 * signal to fetch items. The selection handler opens a booking, service update or detail page, or
 * adds a ticket to the cart, then clears the list's selection so the same row can be tapped again.
 */
using System.Globalization;

using FenleNor.PassengerApp.ViewModels;
using FenleNor.PassengerApp.ViewModels.Notifications;
using FenleNor.PassengerApp.Views.Components;
using FenleNor.PassengerApp.Views.Tickets;

using Dralenix.App;
using Dralenix.App.Converters;
using Dralenix.App.Resources;
using Dralenix.App.Services.Models.ApiV2.Response;
using Dralenix.App.ViewModels.Notifications;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Notifications
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationsPage : ContentPage
    {
        NotificationsViewModel ViewModel => (NotificationsViewModel)BindingContext;

        public NotificationsPage()
        {
            Title = "Recent Notifications";
            // The view model is set before InitializeComponent so XAML bindings resolve against
            // it, and IsLoading starts true so the first OnAppearing loads items.
            BindingContext = new NotificationsViewModel {
                IsLoading = true
            };

            InitializeComponent();

            // Users who skipped sign-in get no settings toolbar item.
            if (!App.Current.AuthenticationManager.HasSkipped)
            {
                ToolbarItems.Add(new ToolbarItem
                {
                    Text = AppResources.SettingsAndInfo,
                    IconImageSource = (ImageSource)new FontAwesomeConverter().Convert("fas, cogs", null, Color.White, CultureInfo.CurrentCulture),
                    Command = ViewModel.NotificationSettingsCommand
                });
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Items are fetched only while IsLoading is still true, so reappearing after the flag
            // was cleared keeps the current list.
            if (ViewModel.IsLoading)
            {
                await ViewModel.GetItemsCommandAsync();
            }

            await Menu.HighlightMenu("notifications");
            ViewModel.IsLoading = false;
        }

        async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as NotificationItemViewModelV2;

            if (item != null)
            {
                ViewModel.IsLoading = true;

                if (item.Type == NotificationType.Booking)
                {
                    if (item.Event == NotificationEvent.Created && item.Details.Booking != null)
                    {
                        // The detail page is given a bookings page for this booking's id;
                        // returning here skips the remaining type checks and the resets below.
                        await Navigation.PushAsync(new NotificationDetailPage(NotificationDetailViewModel.Convert(item), new MyBookingsPage(item.Details.Booking.Id)));
                        return;
                    }

                    // Other booking events, or a created one without booking details, open the
                    // general bookings list.
                    await Navigation.PushAsync(new MyBookingsPage());
                }

                if (item.Type == NotificationType.ServiceUpdates || item.Type == NotificationType.ServiceUpdate)
                {
                    // Cancelled and updated events open the same page, and nothing opens when
                    // there are no service update details.
                    if (item.Event == NotificationEvent.Cancelled)
                    {
                        if (item.Details.ServiceUpdate != null)
                        {
                            await Navigation.PushAsync(new ServiceUpdatePage(item.Details.ServiceUpdate));
                        }
                    }
                    else if (item.Event == NotificationEvent.Updated)
                    {
                        if (item.Details.ServiceUpdate != null)
                        {
                            await Navigation.PushAsync(new ServiceUpdatePage(item.Details.ServiceUpdate));
                        }
                    }
                    else
                    {
                        await Navigation.PushAsync(new NotificationDetailPage(NotificationDetailViewModel.Convert(item)));
                    }
                }

                if (item.Type == NotificationType.Ticket)
                {
                    // Ticket notifications open no page.
                    await ViewModel.AddToCart(item.Details.Ticket.TicketId);
                }

                ViewModel.IsLoading = false;
            }

            ((ListView)sender).SelectedItem = null;
        }
    }
}
