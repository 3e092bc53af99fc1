/*
 * Lets a passenger pick an origin and a destination through autocomplete search bars and submit
 * them as a pick-up request. Each time the page appears it starts a new session id and a location
 * lookup. Focusing a search bar records which field is active and slides the shared results list
 * into view. Typing sends the text, the session id and any known position to the autocomplete
 * service. Picking a prediction fills the active field, and the button checks both fields before
 * calling the request API.
 */
using Dralenix.App;
using Dralenix.App.Extensions;
using Dralenix.App.ViewModels.Travel;
using GalroZo.GoogleServices.Entities;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Travel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Obsolete("Was built for request pick up, but this is now part of booking. This could be changed to Request a Quote.")]
    public partial class RequestPickUp : ContentPage
    {
        /// <summary>
        /// True while the Origin search bar has focus; it tells ListView_ItemSelected which field a
        /// picked prediction fills.
        /// </summary>
        private bool IsOrigin;
        private Guid Session;
        /// <summary>
        /// The lookup is started in OnAppearing and not awaited, so typing can begin before a
        /// position is known.
        /// </summary>
        private Task<Xamarin.Essentials.Location> Position;

        private RequestPickUpViewModel ViewModel
        {
            get => (RequestPickUpViewModel)BindingContext;
        }

        public RequestPickUp()
        {
            BindingContext = new RequestPickUpViewModel() { IsLoading = false, };
            InitializeComponent();
        }

        protected override void OnDisappearing()
        {
            Xamarin.Forms.MessagingCenter.Unsubscribe<RequestPickUpViewModel, DateTime>(this, "dateChanged");
            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            // Predictions typed during one visit to the page share this id; it goes to
            // Autocomplete as a string.
            Session = Guid.NewGuid(); // New session each time this page pops up
            Position = App.Current.GetLastKnownLocationWithinTimeframe(30);

            base.OnAppearing();
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
            // Verify data
            if (string.IsNullOrEmpty(ViewModel.Origin))
            {
                await App.Current.DisplayErrorMessage("No origin", "Please ensure there is an origin selected from the pre-defined list.", "");
                return;
            }
            if (string.IsNullOrEmpty(ViewModel.Destination))
            {
                await App.Current.DisplayErrorMessage("No destination", "Please ensure there is a destination selected from the pre-defined list.", "");
                return;
            }

            // Submit
            ViewModel.IsLoading = true;

            try
            {
                // Date, Time and DepartArrival are sent as they stand; only origin and destination
                // are checked above.
                var response = await App.Current.TelraVoApiService.RequestPickUp(App.Current.SettingsService.AuthAccessToken, ViewModel.Origin, ViewModel.Destination, ViewModel.Date, ViewModel.Time, ViewModel.DepartArrival);

                // A false response shows no message and leaves the form as it is.
                if (response)
                {
                    Modal.SuccessWithClose("Success!", "Sucessfully submitted your pick up request!", "OK");
                }

                return;
            }
            catch (Exception ex)
            {
                await App.Current.HandleWebException(ex);
                return;
            }
            finally
            {
                // Runs after both the return and the caught exception, so the loading state is
                // always cleared.
                ViewModel.IsLoading = false;
            }
        }

        private async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            SearchBar searchbar = (SearchBar)sender;

            // Clearing the text also empties the result list rather than querying with an empty
            // string.
            if (string.IsNullOrEmpty(searchbar.Text))
            {
                if (ViewModel.FilteredItems != null)
                {
                    ViewModel.FilteredItems.Clear();
                }

                return;
            }

            ViewModel.IsAutocompleting = true;

            try
            {
                string position = null;

                try
                {
                    // Result waits for the location task, and a faulted task throws here, which
                    // leaves position null. Invariant formatting keeps a dot separator, giving
                    // "-33.86,151.2" and not "-33,86,151,2" under a comma-decimal culture.
                    position = Position?.Result != null ? FormattableString.Invariant($"{Position.Result.Latitude},{Position.Result.Longitude}") : null;
                }
                catch (Exception) { /* Not allowed to get location. */ }

                var response = await App.Current.GoogleApiService.Autocomplete(searchbar.Text, Session.ToString(), position);
                ViewModel.FilteredItems = response.predictions.ToObservableCollection();
                ViewModel.IsAutocompleting = false;
            }
            catch (Exception) { ViewModel.IsAutocompleting = false; }
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            Prediction item = (Prediction)e.SelectedItem;

            // Setting SelectedItem to null at the end raises this event again with a null item,
            // which this guard ignores.
            if (item == null)
            {
                return;
            }

            if (IsOrigin)
            {
                // The "place_id:" prefix is kept in Origin while OriginText holds the readable
                // description.
                ViewModel.Origin = $"place_id:{item.place_id}";
                ViewModel.OriginText = item.description ?? "";
                // Unfocusing raises UnfocusedEvent, which hides the results list.
                Origin.Unfocus();
            }
            else
            {
                ViewModel.Destination = $"place_id:{item.place_id}";
                ViewModel.DestinationText = item.description ?? "";
                Destination.Unfocus();
            }

            if (ViewModel.FilteredItems != null)
            {
                ViewModel.FilteredItems.Clear();
            }

            ((ListView)sender).SelectedItem = null;
        }

        private async void FocusedEvent(object sender, FocusEventArgs e)
        {
            SearchBar sender_Searchbar = (SearchBar)sender;
            // Compared by reference, so any search bar other than Origin counts as the
            // destination.
            IsOrigin = sender_Searchbar == Origin;

            // Show currently typed results for selection
            await FilteredResults.TranslateTo(0, 0, 1000, Easing.CubicOut);
        }

        private async void UnfocusedEvent(object sender, FocusEventArgs e)
        {
            // Hide currently typed results again.
            await FilteredResults.TranslateTo(0, -1000, 800, Easing.CubicIn);
            // After sliding up out of view, the list jumps below the screen, so the next focus
            // slides it up from the bottom.
            FilteredResults.TranslationY = 1000;

            if (ViewModel.FilteredItems != null)
            {
                ViewModel.FilteredItems.Clear();
            }
        }

        private void SwitchOriginAndDestination(object sender, EventArgs e)
        {
            // The id and its text move together, keeping each place reference paired with its
            // description.
            var origin = ViewModel.Origin;
            var originText = ViewModel.OriginText;

            ViewModel.Origin = ViewModel.Destination;
            ViewModel.OriginText = ViewModel.DestinationText;
            ViewModel.Destination = origin;
            ViewModel.DestinationText = originText;
        }
    }
}
