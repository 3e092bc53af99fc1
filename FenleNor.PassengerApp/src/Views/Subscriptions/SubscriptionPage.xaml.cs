/*
 * Shows one user's notification subscriptions for a single day. Loading runs when the page
 * appears, when a date is picked, and when the last-updated button is pressed. Each successful
 * load replaces the binding context with a new view model that holds the fetched items, newest
 * first. A failed load sets a flag that stops later appearances from reloading.
 */
using Dralenix.App;
using Dralenix.App.Services.Models.ApiV2.Response;
using FenleNor.PassengerApp.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Subscriptions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubscriptionPage : ContentPage
    {
        /// <summary>
        /// This reads BindingContext on every access, so once GetNotifications swaps the context,
        /// it returns the new instance.
        /// </summary>
        private SubscriptionViewModel ViewModel => (SubscriptionViewModel)BindingContext;
        private bool failed = false;

        public SubscriptionPage()
        {
            BindingContext = new SubscriptionViewModel();
            InitializeComponent();
        }

        public SubscriptionPage(string userId, DateTime date)
        {
            // The same date goes into the slot that GetNotifications later fills with LastUpdated.
            BindingContext = new SubscriptionViewModel(userId, date, date);

            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            // After a failure, reappearing does not retry, but picking a date still does.
            if (!failed)
                await GetNotifications();

            base.OnAppearing();
        }

        private void ToolbarDateItem_Clicked(object sender, EventArgs e)
        {
            // invoked the task on the device's mainthread, otherwise can cause crash
            Device.BeginInvokeOnMainThread(() =>
            {
                // Unfocusing first lets Focus reopen the picker even when it already has focus.
                if (HiddenDatePicker.IsFocused)
                {
                    HiddenDatePicker.Unfocus();
                }
                HiddenDatePicker.Focus();
            });
        }

        private async void DatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            await GetNotifications();
        }

        private async Task GetNotifications()
        {
            try
            {
                ViewModel.IsLoading = true;

                if (await App.IsOnline())
                {
                    if (await App.Current.AuthenticationManager.EnsureAuthenticated())
                    {
                        // This requests a whole day, from midnight to one second before the next
                        // midnight, for example 00:00:00 to 23:59:59.
                        var model = await App.Current.TelraVoApiService.NotificationSubscriptionsForUserAsync(ViewModel.UserId, ViewModel.Date.Date, ViewModel.Date.Date.AddDays(1).AddSeconds(-1), App.Current.AuthenticationManager.AuthAccessToken);

                        // The context is replaced rather than updated in place, and the user, date
                        // and last-updated values are carried over.
                        BindingContext = new SubscriptionViewModel(ViewModel.UserId, ViewModel.Date, ViewModel.LastUpdated)
                        {
                            Items = new ObservableCollection<NotificationItemViewModel>(model.Objects.OrderByDescending(x => x.Date).Select(x => new NotificationItemViewModel(x)).ToList())
                        };

                        if(ViewModel.Items.Any())
                        {
                            // Only the final, oldest item is marked IsLast.
                            ViewModel.Items.Last().IsLast = true;
                        }

                        ViewModel.IsLoading = false;
                    }
                }
                // error handling offline shortutt
                else
                {
                    ViewModel.IsLoading = false;
                }
            }
            catch (System.Exception e)
            {
                // This blocks the reload that OnAppearing would otherwise run.
                failed = true;
                await App.Current.HandleWebException(e, Dralenix.App.Resources.ErrorResources.CannotGetSubscriiptions, Dralenix.App.Resources.AppResources.Subscriptions);
            }
        }

        private async void LastUpdated_Button_Clicked(object sender, EventArgs e)
        {
            if (ViewModel.LastUpdated.HasValue)
            {
                // Jumps the shown day to the last-updated date before reloading.
                ViewModel.Date = ViewModel.LastUpdated.Value;
                await GetNotifications();
            }
        }
    }
}
