/*
 * Item view models for region and destination lists. Selecting a region clears cached data and
 * saves the region with its dependent settings reset. It then broadcasts "SelectionChanged",
 * offers a service-update subscription and navigates to either an access-code page or the
 * destination flow. Selecting a destination stores it locally, tries to save it on the server for
 * a signed-in user and returns home. Both commands read and write the shared
 * App.Current.SettingsService, which also drives IsSelected.
 */
using Dralenix.App.ViewModels;
using Dralenix.App.ViewModels.Notifications;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using System;
using FenleNor.PassengerApp;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.App.Services.Models.ApiV2.Response;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.ViewModels
{
    public class RegionItemViewModel : ExtendedBindableObject
    {
        /// <summary>
        /// Backs ItemSelected for binding only. Selection state shown in lists comes from
        /// IsSelected instead.
        /// </summary>
        bool _ISel = false;

        private string _Region;

        private string _RegionDisplayName;

        private string _Type;

        private ObservableCollection<ServiceRunByModel> _servicesRunBy;

        public bool HasPin { get; set; }

        public bool CanBookService { get; set; }

        public string TwitterHandle { get; set; }

        public bool ItemSelected
        {
            get => _ISel;
            set
            {
                _ISel = value;
                RaisePropertyChanged(() => ItemSelected);
            }
        }

        public string Region
        {
            get => _Region;
            set
            {
                _Region = value;
                RaisePropertyChanged(() => Region);
            }
        }

        public string RegionDisplayName
        {
            get => _RegionDisplayName;
            set
            {
                _RegionDisplayName = value;
                RaisePropertyChanged(() => RegionDisplayName);
            }
        }

        public string Type
        {
            get => _Type;
            set
            {
                _Type = value;
                RaisePropertyChanged(() => Type);
            }
        }

        public ObservableCollection<ServiceRunByModel> ServicesRunBy
        {
            get => _servicesRunBy;
            set
            {
                _servicesRunBy = value;
                RaisePropertyChanged(() => ServicesRunBy);
            }
        }

        private string _id;

        public string Id
        {
            get => _id;
            set
            {
                _id = value;
                RaisePropertyChanged(() => Id);
            }
        }

        private string _Country;

        public string Country
        {
            get => _Country;
            set
            {
                _Country = value;
                RaisePropertyChanged(() => Country);
            }
        }

        public string Image { get; set; }
        public string ImageInverse { get; set; }
        public string ImageMasthead { get; set; }

        public List<RailModel> RailStations { get; set; }

        public List<DestinationModel> Destinations { get; set; }

        /// <summary>
        /// Compares against the saved region on each read and raises no change notification. With
        /// no saved region, the right side is null and the result is false.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.Id == App.Current.SettingsService.Region?.Id.ToString();
            }
        }

        /// <summary>
        /// Returns a new empty list on each read.
        /// </summary>
        public static List<RegionItemViewModel> DummyList => new List<RegionItemViewModel>();

        public ICommand SelectedCommand => new Command<RegionItemViewModel>(async (r) => await SelectedCommandAsync((RegionItemViewModel)r));

        private async Task SelectedCommandAsync(RegionItemViewModel r)
        {
            // We've selected a region so all our cached data is now invalid.
            App.Current.DataManagementService.ClearCache();

            // Captured before Region is overwritten below, because the navigation choice at the
            // end compares against the earlier region.
            var mySavedRegion = App.Current.SettingsService.Region?.Id;       

            // int.Parse throws if Id is not numeric. Type and RunBy are not copied into the saved
            // model.
            RegionModel region = new RegionModel
            {
                Id = int.Parse(r.Id),
                Name = r.Region,
                Country = r.Country,
                Image = r.Image,
                ImageInverse = r.ImageInverse,
                RailStations = r.RailStations,
                Destinations = r.Destinations,
                ImageMasthead = r.ImageMasthead,
                HasPin = r.HasPin,
                HasBookableService = r.CanBookService,
                DisplayName = r.RegionDisplayName,
                TwitterHandle = r.TwitterHandle
            };

            // The saved services, ticket tag and saved tickets date are reset along with the
            // region. DateTime.MinValue marks the tickets date as unset.
            App.Current.SettingsService.Region = region;
            App.Current.SettingsService.SavedServices = null;
            App.Current.SettingsService.TicketTag = null;
            App.Current.SettingsService.SavedTicketsDate = DateTime.MinValue;

            // Subscribers hear of the change only after the new region is saved.
            MessagingCenter.Send<object>(this, "SelectionChanged");

            try
            {
                if (App.Current.AuthenticationManager.HasSkipped)
                {
                    // Throwing here skips the prompt and goes to the empty catch, so a skipped
                    // user moves straight to navigation.
                    throw new Exception("User is in skipped state. You can't subscribe without a user");
                }

                // Both answers authenticate first, then either subscribe to or unsubscribe from
                // region updates keyed by display name and name. Any failure here is swallowed,
                // and navigation still runs.
                var answer = await App.Current.MainPage.DisplayAlert("Service Updates", $"Would you like to subscribe to service updates for {region.DisplayName}. This will allow us to send you information about the bus service, including changes to timetables and any disruptions to scheduled departures.", "Yes", "No");
                if (answer)
                {
                    await App.Current.AuthenticationManager.EnsureAuthenticated(true);
                    await NotificationSettingsViewModel.Subscribe(new SubscriptionItem(region.DisplayName, region.Name, AppNotificationActionEnum.Plan));
                }
                else
                {
                    // User has selected no so remove any previous subscribe.
                    await App.Current.AuthenticationManager.EnsureAuthenticated(true);
                    await NotificationSettingsViewModel.UnSubscribe(new SubscriptionItem(region.DisplayName, region.Name, AppNotificationActionEnum.Plan));
                }
            }
            catch (Exception)
            {
            }

            // The access-code page is used only when the region has a pin and IsTheSameRegion is
            // true. For example, saved id 5 and Id "7" give true.
            if (r.HasPin && r.IsTheSameRegion(mySavedRegion))
            {
                await App.Current.NavigationService.GoToAccessCodePage(region);
            }
            else
            {
                await App.Current.NavigationService.DestinationOrHome(r.Destinations);
            }
        }

        private bool IsTheSameRegion(int? savedRegionId)
        {
            // A null saved id becomes 0, so it compares as "0". The method returns true when that
            // string differs from Id.
            return savedRegionId.GetValueOrDefault().ToString() != Id;
        }
    }

    public class DestinationItemViewModel : ExtendedBindableObject
    {
        /// <summary>
        /// Backs ItemSelected for binding only. The selection command does not use it.
        /// </summary>
        bool _ISel = false;

        public bool ItemSelected
        {
            get => _ISel;
            set
            {
                _ISel = value;
                RaisePropertyChanged(() => ItemSelected);
            }
        }

        private int _id;

        public int Id
        {
            get => _id;
            set
            {
                _id = value;
                RaisePropertyChanged(() => Id);
            }
        }

        private string _name;

        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        private string _Image;

        public string Image
        {
            get => _Image;
            set
            {
                _Image = value;
                RaisePropertyChanged(() => Image);
            }
        }

        private string _description;

        public string Description
        {
            get => _description;
            set
            {
                _description = value;
                RaisePropertyChanged(() => Description);
            }
        }

        private string _Address;

        public string Address
        {
            get => _Address;
            set
            {
                _Address = value;
                RaisePropertyChanged(() => Address);
            }
        }

        private string _Postcode;

        public string Postcode
        {
            get => _Postcode;
            set
            {
                _Postcode = value;
                RaisePropertyChanged(() => Postcode);
            }
        }

        private string _Town;

        public string Town
        {
            get => _Town;
            set
            {
                _Town = value;
                RaisePropertyChanged(() => Town);
            }
        }

        private string _PhoneNumber;

        public string PhoneNumber
        {
            get => _PhoneNumber;
            set
            {
                _PhoneNumber = value;
                RaisePropertyChanged(() => PhoneNumber);
            }
        }

        /// <summary>
        /// Returns a new empty list on each read.
        /// </summary>
        public static List<DestinationItemViewModel> DummyList => new List<DestinationItemViewModel>();

        /// <summary>
        /// A new Command is built on each read. It acts on the item passed as its parameter.
        /// </summary>
        public ICommand SelectedCommand => new Command<DestinationItemViewModel>(async (r) => await SelectedCommandAsync(r));

        /// <summary>
        /// Copies only the bound fields into a new DestinationModel, saves it (on the server too for
        /// a signed-in rider), then goes home.
        /// </summary>
        private async Task SelectedCommandAsync(DestinationItemViewModel r)
        {
            // Replaces the whole stored destination. Fields not listed here stay at the model's
            // defaults.
            App.Current.SettingsService.Destination = new DestinationModel
            {
                Id = r.Id,
                Name = r.Name,
                Description = r.Description,
                Image = r.Image,
                Address = r.Address,
                PhoneNumber = r.PhoneNumber,
                Postcode = r.Postcode,
                Town = r.Town
            };

            // A signed-in rider's choice is also saved on the server, as the single-destination route
            // does; a failure leaves the local setting in place.
            if (await App.Current.AuthenticationManager.EnsureAuthenticated(false))
            {
                try
                {
                    await App.Current.TelraVoApiService.SetUsersDestination(r.Id, App.Current.AuthenticationManager.AuthAccessToken);
                }
                catch { }
            }

            // Runs whether or not the user was signed in and whether or not the server call
            // succeeded.
            App.Current.Home();
        }
    }
}
