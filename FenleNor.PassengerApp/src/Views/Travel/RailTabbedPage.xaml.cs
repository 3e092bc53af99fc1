/*
 * Shows a rail station's departures and arrivals as two tabs. The station constructor sets up
 * title-only tabs and a view model marked as loading. Each time the page appears, it fetches the
 * station's services if online, splits them into departure and arrival lists, and replaces both
 * tabs. Built without a station, the page skips the fetch and just clears the loading flag.
 */
using System;
using Dralenix.App.ViewModels.Rail;
using Xamarin.Forms.Xaml;
using Dralenix.App.Location.Models;
using Dralenix.App.Resources;
using System.Linq;
using Dralenix.App.Extensions;
using Dralenix.App.Controls;
using Dralenix.App.Services.Models.Api.Response.TelraVo;

namespace FenleNor.PassengerApp.Views.Travel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RailTabbedPage : CustomTabbedPage
    {
        /// <summary>
        /// Null when the parameterless constructor is used, which is how OnAppearing knows to skip
        /// the fetch.
        /// </summary>
        RailModel rail;

        public RailTabbedPage()
        {
            InitializeComponent();
            BindingContext = new RailViewModel();
        }

        public RailTabbedPage(RailModel rail)
        {
            InitializeComponent();

            this.rail = rail;
            var location = new LocationModel(rail.Location.Latitude, rail.Location.Longitude);
            BindingContext = new RailViewModel(rail.Name, location.Latitude, location.Longitude)
            {
                IsLoading = true
            };
            // These tabs carry only titles until OnAppearing replaces them with filled ones.
            Children.Add(new RailDeparturesPage(AppResources.Departures));
            Children.Add(new RailDeparturesPage(AppResources.Arrivals));
        }

        /// <summary>
        /// Runs on every appearance, so the request is repeated and the tabs are rebuilt each time.
        /// </summary>
        protected async override void OnAppearing()
        {
            if (rail is null)
            {
                ((RailViewModel)BindingContext).IsLoading = false;
                return;
            }

            try
            {
                // When offline, nothing is fetched and the title-only tabs stay, but loading is
                // still cleared below.
                if (await App.IsOnline())
                {
                    var departures = await App.Current.ApiService.NationRailDepartures(rail.Id);

                    var departuresViewModel = new RailViewModel(((RailViewModel)BindingContext).Name, ((RailViewModel)BindingContext).Location.Latitude, ((RailViewModel)BindingContext).Location.Longitude)
                    {
                        // Both tabs come from one response. A service with both scheduled times
                        // appears in each tab, and the boolean tells the item view model which
                        // side it shows.
                        Items = departures.Result.Services.Where(s => !string.IsNullOrEmpty(s.ScheduledDeparture)).Select(s => new RailDepartureViewModel(s, true)).ToObservableCollection()
                    };

                    var arrivalsViewModel = new RailViewModel(((RailViewModel)BindingContext).Name, ((RailViewModel)BindingContext).Location.Latitude, ((RailViewModel)BindingContext).Location.Longitude)
                    {
                        Items = departures.Result.Services.Where(s => !string.IsNullOrEmpty(s.ScheduledArrival)).Select(s => new RailDepartureViewModel(s, false)).ToObservableCollection()
                    };

                    // Clearing first replaces the tabs instead of appending a second pair.
                    Children.Clear();
                    Children.Add(new RailDeparturesPage(departuresViewModel, AppResources.Departures));
                    Children.Add(new RailDeparturesPage(arrivalsViewModel, AppResources.Arrivals));
                }
            }
            catch (Exception ex)
            {
                // After the error is handled, execution continues so the loading flag is still
                // cleared.
                await App.Current.HandleWebException(ex, ErrorResources.CannotGetRailDepartures, AppResources.Departures);
            }

            ((RailViewModel)BindingContext).IsLoading = false;
        }
    }
}
