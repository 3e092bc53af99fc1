/*
 * Shows the user's saved bus stops and bus services, read from the shared Favourites store into a
 * fresh view model each time the lists are rebuilt. The constructor installs a placeholder model
 * with IsLoading set, so the first OnAppearing triggers a load. UpdateLocations then replaces the
 * binding context with a model that does not set IsLoading. Tapping an entry opens either the
 * service page or the departures page. The delete menu action filters the store and then rebuilds
 * the lists.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Dralenix.App.ViewModels;
using Dralenix.App.ViewModels.Account;
using Dralenix.App.ViewModels.Travel;
using Dralenix.App.Utils;
using Dralenix.App.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavouritesPage : ContentPage
    {
        public FavouritesPage()
        {
            // The placeholder exists only so OnAppearing can tell that favourites have not been
            // read yet.
            BindingContext = 
                new FavouriteViewModel {
                    IsLoading = true
                };
            InitializeComponent();
        }

        protected override async void OnAppearing() 
        {            
            // Only the constructor's placeholder is shown setting IsLoading, so a later appearance
            // reloads only if the replacement model's default for it is true.
            if (((FavouriteViewModel)BindingContext).IsLoading)
            {
                UpdateLocations();
            }
            base.OnAppearing();
        }

        private void UpdateLocations()
        {
            var busServices = global::Dralenix.App.Utils.Favourites.BusServices;
            var busStops = global::Dralenix.App.Utils.Favourites.BusStops;
            var locations = new List<FavouriteGroupedBusStopsViewModel>();
            if (busStops.Any())
            {
                var stops = new FavouriteGroupedBusStopsViewModel
                            {
                                Heading = AppResources.BusStops
                            };
                foreach (var stop in busStops)
                {
                    stops.Add(stop);
                }
                locations.Add(stops);
            }
            var services = new List<FavouriteGroupedBusServicesViewModel>();
            if (busServices.Any())
            {
                var serv = new FavouriteGroupedBusServicesViewModel
                            {
                                Heading = AppResources.BusServices
                            };
                foreach (var service in busServices)
                {
                    serv.Add(service);
                }
                services.Add(serv);
            }
            // With no favourite stops, locations stays empty and BusStops is bound as null rather
            // than as an empty collection. Services works the same way, so one empty group leaves
            // the other unaffected.
            BindingContext = 
                new FavouriteViewModel {
                    BusStops = locations.Any() ? new System.Collections.ObjectModel.ObservableCollection<BusStopModel>(busStops) : null,                   
                    Services = services.Any() ? new System.Collections.ObjectModel.ObservableCollection<BusServiceModel>(busServices) : null
                };
        }

        async void Item_Selected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem at the end raises this event again with null, and this check
            // ignores that second call.
            if (e.SelectedItem == null)
                return;
            ((BaseViewModelExtendable)BindingContext).IsBusy = true;
            var service = e.SelectedItem as BusServiceModel;
            if (service != null)
            {
                
                // The service number fills both Service and Name of the page's view model.
                await App.Current.NavigationService.BusServicePage(new BusServiceItemViewModel { Service = service.Service, Name = service.Service, Description = service.Description });
            }
            else
            {
                var stop = e.SelectedItem as BusStopModel;
                if (stop != null)
                {
                    ((BaseViewModelExtendable)BindingContext).IsBusy = true;
                    // IsBusy stays set while the departures page is awaited. It is cleared
                    // afterwards, and the selection is reset so the same row can be tapped again.
                    await App.Current.NavigationService.Departures(BusStopViewModel.Convert(stop));
                    ((BaseViewModelExtendable)BindingContext).IsBusy = false;
                }
            }
            ((BaseViewModelExtendable)BindingContext).IsBusy = false;
            ((ListView)sender).SelectedItem = null;
        }

        async void Delete_Item(object sender, EventArgs e)
        {
            var mi = ((MenuItem)sender);
            var menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                // Any string parameter satisfies both patterns, so one value removes matching
                // services by Service and matching stops by Atcocode.
                if (menuItem.CommandParameter is string service)
                {
                    Favourites.BusServices = global::Dralenix.App.Utils.Favourites.BusServices.Where(x=> x.Service != service);
                }
                if (menuItem.CommandParameter is string busStop)
                {
                    Favourites.BusStops = global::Dralenix.App.Utils.Favourites.BusStops.Where(x => x.Atcocode != busStop);
                }

                // Rebuilding replaces the binding context, so the list shows the filtered
                // favourites immediately.
                UpdateLocations();
            }
        }
    }
}
