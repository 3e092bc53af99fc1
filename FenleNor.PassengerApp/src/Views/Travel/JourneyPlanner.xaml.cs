/*
 * Drives a journey-search page: two search bars send typed text to a place autocomplete service,
 * one shared suggestion list fills whichever bar last took focus, and the search button sends the
 * chosen origin and destination with date, time and routing options to a directions request before
 * opening the results page. IsOrigin, set on focus and read on selection, is the only link between
 * the bars and the shared list, so a bar must gain focus before its suggestion is picked. The
 * device location is fetched on each appearance and reused for autocomplete bias and by both "My
 * location" buttons.
 */
using FenleNor.PassengerApp.Helpers;
using Dralenix.App.ViewModels.Travel;
using System;
using Dralenix.App.Extensions;
using GMap = Xamarin.Forms.Maps.Map;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using System.Threading.Tasks;
using GalroZo.GoogleServices.Entities;
using Dralenix.App.ViewModels;
using Humanizer;

namespace FenleNor.PassengerApp.Views.Travel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JourneyPlanner : ContentPage
    {
        /// <summary>
        /// Set by FocusedEvent; true means the next picked suggestion fills the origin, false the
        /// destination.
        /// </summary>
        private bool IsOrigin = false;
        /// <summary>
        /// Created once per page instance and passed to every autocomplete call as its session
        /// token, so all of this page's autocomplete requests carry the same value.
        /// </summary>
        private Guid Session;
        /// <summary>
        /// Null until the first OnAppearing; each later appearance replaces it with a fresh lookup.
        /// </summary>
        private Task<Xamarin.Essentials.Location> Position = null;

        public JourneyPlanner()
        {
            // The view model is assigned before InitializeComponent so it is already in place when
            // the bound controls are built.
            BindingContext = new JourneyPlannerViewModel { IsLoading = false };
            Session = Guid.NewGuid();
            InitializeComponent();
        }

        JourneyPlannerViewModel ViewModel => (JourneyPlannerViewModel)BindingContext;

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<JourneyPlannerViewModel, DateTime>(this, "dateChanged");
            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            Menu.HighlightMenu("home");
            // The location lookup starts here without being awaited, so the page is not held up.
            // Handlers await it later through PositionText.
            Position = App.Current.GetLastLocationAsync();
            base.OnAppearing();
        }

        private async void Button_Clicked(object sender, EventArgs e)
        {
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

            // IsLoading is cleared on both the success and the failure path; the results-page call
            // is awaited first, so the flag stays set until that call returns.
            ViewModel.IsLoading = true;

            try
            {
                var results = await App.Current.GoogleApiService.RequestDirections(
                    ViewModel.Origin,
                    ViewModel.Destination,
                    ViewModel.Date,
                    ViewModel.Time,
                    App.Current.CompanyConfiguration.Company.JourneyPlannerOperators,
                    ViewModel.DepartArrival,
                    ViewModel.TransitRoutingPreference
                );

                await NavigationHelper.JourneyPlannerResultsPage(ViewModel.OriginText, ViewModel.DestinationText, results);
                ViewModel.IsLoading = false;
            }
            catch(Exception _)
            {
                ViewModel.IsLoading = false;
            }
        }

        private async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            var searchBar = (SearchBar)sender;

            if (string.IsNullOrEmpty(searchBar.Text))
            {
                if(ViewModel.FilteredItems != null)
                    ViewModel.FilteredItems.Clear();

                return;
            }

            ViewModel.IsAutocompleting = true;

            try
            {
                // A failed location lookup gives no position, so autocomplete still runs without
                // location bias.
                string position = await PositionText();

                var results = await App.Current.GoogleApiService.Autocomplete(searchBar.Text, Session.ToString(), position);
                
                // Each reply replaces the whole collection rather than editing the previous one.
                ViewModel.FilteredItems = results.predictions.ToObservableCollection();
                ViewModel.IsAutocompleting = false;
            }
            catch(Exception _)
            {
                ViewModel.IsAutocompleting = false;
            }        
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var prediction = (Prediction)e.SelectedItem;

            // This happens when the suggestionResults is cleared
            if (prediction == null)
                return;

            if (IsOrigin)
            {
                // Stored as "place_id:" plus the id, the form Button_Clicked passes to
                // RequestDirections; the description is only what the bar shows.
                ViewModel.Origin = "place_id:" + prediction.place_id;
                ViewModel.OriginText = prediction.description ?? "";
                Origin.Unfocus();
            }
            else
            {
                ViewModel.Destination = "place_id:" + prediction.place_id;
                ViewModel.DestinationText = prediction.description ?? "";
                Destination.Unfocus();
            }
            // The list is emptied and the selection reset so the same suggestion can be picked
            // again; resetting the selection raises this handler again with a null item, which the
            // guard above ignores.
            if (ViewModel.FilteredItems != null)
                ViewModel.FilteredItems.Clear();

            ((ListView)sender).SelectedItem = null;
        }

        private async void FocusedEvent(object sender, FocusEventArgs e)
        {
            var searchBar = (SearchBar)sender;

            if (searchBar == Origin)
                IsOrigin = true;
            else
                IsOrigin = false;

            // Slides the suggestion list to its resting place at Y 0 over one second.
            await FilteredResults.TranslateTo(0, 0, 1000, Easing.CubicOut);
        }

        private async void UnfocusedEvent(object sender, FocusEventArgs e)
        {
            await FilteredResults.TranslateTo(0, -1000, 800, Easing.CubicIn);
            // After sliding up out of view the list jumps to 1000, below the page, so the next
            // FocusedEvent animates it up from beneath rather than down from above.
            FilteredResults.TranslationY = 1000;

            if (ViewModel.FilteredItems != null)
                ViewModel.FilteredItems.Clear();
        }

        private async void Origin_location_Clicked(object sender, EventArgs e)
        {
            // A failed location lookup counts as no location. With no known location the origin
            // becomes empty, so the empty-origin check in Button_Clicked rejects the search while
            // the box still shows "My location".
            string position = await PositionText();

            ViewModel.Origin = position ?? "";
            ViewModel.OriginText = "My location";
            Origin.Unfocus();
        }

        private async void Destination_location_Clicked(object sender, EventArgs e)
        {
            string position = await PositionText();

            // Same rule as the origin button: with no known location the destination becomes
            // empty, so the destination check in Button_Clicked rejects the search.
            ViewModel.Destination = position ?? "";
            ViewModel.DestinationText = "My location";
            Destination.Unfocus();
        }

        /// <summary>
        /// The location lookup started in OnAppearing as "latitude,longitude" in the invariant
        /// culture; null when there is no location or the lookup failed.
        /// </summary>
        private async Task<string> PositionText()
        {
            try
            {
                var location = Position != null ? await Position : null;
                // The invariant culture keeps the decimal point: 51.5 and -0.12 give "51.5,-0.12",
                // whereas a culture with decimal commas would give "51,5,-0,12" and blur the
                // separator.
                return location != null ? FormattableString.Invariant($"{location.Latitude},{location.Longitude}") : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
