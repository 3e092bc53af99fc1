/*
 * Shows the user's notification subscriptions, fetched once from the API when the page first
 * appears. The constructor binds a placeholder model flagged as loading. OnAppearing fetches only
 * while that flag is set, checking connectivity and authentication first, then swaps in a filled
 * model. Errors go to the app's web-exception handler.
 */
using System.Linq;
using Dralenix.App.Services.Models.ApiV2.Response;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Subscriptions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubscriptionsPage : ContentPage
    {
        private ViewModels.SubscriptionsViewModel ViewModel
            => (ViewModels.SubscriptionsViewModel)BindingContext;

        public SubscriptionsPage()
        {
            // This flag is what lets OnAppearing fetch; once cleared, later appearances skip the
            // request.
            BindingContext = new ViewModels.SubscriptionsViewModel { IsLoading = true, };

            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            Menu.HighlightMenu("notifications");
            try
            {
                if (ViewModel.IsLoading)
                {
                    // When offline, the flag is cleared, so no retry happens on later appearances.
                    if (await App.IsOnline())
                    {
                        // If authentication fails, IsLoading stays true, so the next appearance
                        // tries again.
                        if (await App.Current.AuthenticationManager.EnsureAuthenticated())
                        {
                            var response = await App.Current.TelraVoApiService.NotificationSubscriptionsAsync(App.Current.AuthenticationManager.AuthAccessToken, "");

                            BindingContext = new ViewModels.SubscriptionsViewModel { Items = new System.Collections.ObjectModel.ObservableCollection<ViewModels.SubscriptionItemViewModel>(response.Objects.Select(x => new ViewModels.SubscriptionItemViewModel(x)).ToList()) };

                            // ViewModel now reads the model just bound, so this clears the new
                            // model's flag.
                            ViewModel.IsLoading = false;
                        }

                    }
                    else
                    {
                        ViewModel.IsLoading = false;
                    }
                }

            }
            catch (System.Exception e)
            {
                await App.Current.HandleWebException(
                    e,
                    Dralenix.App.Resources.ErrorResources.CannotGetSubscriiptions,
                    Dralenix.App.Resources.AppResources.Subscriptions);
            }

            base.OnAppearing();
        }

        /// <summary>
        /// Clearing the selection right away lets the same row be tapped again.
        /// </summary>
        async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }
    }
}
