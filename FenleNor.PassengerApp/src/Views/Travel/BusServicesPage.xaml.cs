/*
 * Lists the bus services of the region saved in settings, shows how many live buses run in each
 * direction, marks the services the user is subscribed to, and opens timetables or stop lists.
 * OnAppearing starts the live-bus request and the service load without awaiting either. Once
 * services arrive, the item list is rebuilt on the main thread and the live-bus counts and
 * subscription flags are applied again, because the first live-bus call may find no items yet.
 * Toggling a subscription updates the server group and the saved list, then refreshes the flags.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using GalroZo.Connectivity;
using FFImageLoading;
using FFImageLoading.Forms;
using FenleNor.PassengerApp.Helpers;
using FenleNor.PassengerApp.Views.Travel;
using Dralenix.App.ViewModels.Travel;
using Dralenix.App.ViewModels.Notifications;
using Dralenix.App.Services.Models.Api;
using Dralenix.App.Services.Models.Api.Response;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.App.Services.Extensions;
using Dralenix.App.Services.Models.ApiV2.Response;
using Newtonsoft.Json;

namespace FenleNor.PassengerApp.Views.Travel
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BusServicesPage : ContentPage
	{
		/// <summary>
		/// Casts BindingContext on every access, so it relies on the context set in the constructor
		/// staying in place.
		/// </summary>
		ViewModels.BusServicesViewModel ViewModel { get { return ((ViewModels.BusServicesViewModel)BindingContext); } }
		RegionModel region;

		public BusServicesPage()
		{
			BindingContext = new ViewModels.BusServicesViewModel
			{
				IsLoading = false,
				IsRefreshing = false,
				IsPushNotificationsEnabled = !App.Current.AuthenticationManager.HasSkipped
			};
			// Read once at construction, so a later region change in settings does not reach this
			// page instance.
			region = App.Current.SettingsService.Region;
			InitializeComponent();
			// Needs InitializeComponent first because it uses Searchbar. At the default offset of
			// 0, this first call hides the bar.
			ToggleSearchBar();

		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			getLiveBuses();
			getServices();
		}

		async Task getServices(DateTime? date = null, bool force = false)
		{
			try
			{
				if (await App.IsOnline())
				{
					TelraVoServicesModel services;

					// Only a day strictly after today goes to the TelraVo API, always forced. Null
					// or today goes to the data management service, which honours the force flag.
					if (date != null && date?.Date > DateTime.Now.Date)
					{
						services = await App.Current.TelraVoApiService.GetServicesForRegionAsync(region.Id, date, force: true, internalUse: true);
					}
					else
					{
						services = await App.Current.DataManagementService.GetServicesForRegionAsync(region.Id, force: force);
					}


					// When the helper returns true, the list is not rebuilt and the data
					// management reload is started without awaiting.
					if (await NavigationHelper.IfOneServiceOneDirectionOneJourney(services))
					{
						App.Current.DataManagementService.GetServicesForRegionAsync(region.Id);
					}
					else
					{
						// Live counts and subscription flags are applied after the rebuild so that
						// they land on the fresh item objects.
						Device.BeginInvokeOnMainThread(() =>
						{
							ViewModel.Items = new ObservableCollection<BusServiceItemViewModel>(services.Items.Select((x) =>
							{
								return new BusServiceItemViewModel(x);
							}).ToList());

							getLiveBuses();
							UpdateKnownSubscriptions();
						});
					}

				}
			}
			catch (Exception ex)
			{
				await App.Current.HandleWebException(ex, Dralenix.App.Resources.ErrorResources.CannotGetServices, Dralenix.App.Resources.AppResources.Services);
			}
			finally
			{
				// Runs also when offline or after an error, so the pull-to-refresh spinner always
				// stops.
				ViewModel.IsRefreshing = false;
			}
		}

		void UpdateKnownSubscriptions()
		{
			// Every flag is cleared first so that removed subscriptions disappear. Only
			// ServiceLiveMap entries whose key equals a TicketerCode are then set.
			ViewModel.Items.ForEach(x => x.IsSubscribed = false);
			var subs = App.Current.SettingsService.SavedSubscriptions;
			if (subs != null)
			{
				var serviceSubs = subs.Where(x => x.Type == AppNotificationActionEnum.ServiceLiveMap);

				foreach (var item in serviceSubs)
				{
					var b = ViewModel.Items.FirstOrDefault(x => x.TicketerCode == item.Key);
					if (b != null)
					{
						b.IsSubscribed = true;
					}
				}
			}
		}

		async void getLiveBuses()
		{
			// Any exception is swallowed, which leaves the direction counts as they were.
			try
			{
				var liveBuses = await App.Current.ApiService.LiveBusesRealTime("", "", "km", region.Name, App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.ShowBusesNotInService);
				// A direction's count is the number of live buses with its service code and
				// direction ref. For example, buses with refs "Outbound", "OUTBOUND" and "Inbound"
				// on one code give 2 for an "outbound" direction.
				if (liveBuses.Result.HasItems() && ViewModel.Items.HasItems())
				{
					foreach (var item in ViewModel.Items)
					{
						foreach (var direction in item)
						{
							var numberOfLiveBuses = liveBuses.Result.Where(x => FindLiveBuses(x, item, direction)).Count();
							direction.LiveBuses = numberOfLiveBuses;

						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private bool FindLiveBuses(LiveBusInfoModel x, BusServiceItemViewModel item, DirectionItemViewModel direction)
		{
			return x.TicketMachineServiceCode == item.TicketerCode && x.DirectionRef.ToLower() == direction.DirectionRef.ToLower();
		}

		async void TimeTableClicked(object sender, System.EventArgs e)
		{
			// The tapped StackLayout carries the service as its binding context.
			var serviceItem = (sender as StackLayout).BindingContext as BusServiceItemViewModel;
			if (serviceItem != null)
			{
				ViewModel.IsLoading = true;

				// Without a PDF URL the in-app timetable opens; otherwise the PDF opens in the
				// browser.
				if (string.IsNullOrEmpty(serviceItem.TimetablePdf))
				{
					await Navigation.PushAsync(new TimetableView(serviceItem));
				}
				else
				{
					await Xamarin.Essentials.Browser.OpenAsync(serviceItem.TimetablePdf);
				}
				ViewModel.IsLoading = false;
			}
		}

		async void JourneyClicked(object sender, System.EventArgs e)
		{
			var journeyPattern = (sender as StackLayout).BindingContext as JourneyPatternWithServiceDirection;
			if (journeyPattern != null)
			{
				await NavigateToJourneyPattern(journeyPattern);
			}
		}

		async Task NavigateToJourneyPattern(JourneyPatternWithServiceDirection jp)
		{
			await Device.InvokeOnMainThreadAsync(async () =>
			{
				ViewModel.IsLoading = true;
				await Navigation.PushAsync(new BusStopsPage(jp.BusServiceItem, jp.Direction, jp.JourneyPatterns, jp.Waypoints));
				ViewModel.IsLoading = false;
			});
		}

		public ICommand ToggleSubscriptionCommand => new Command<BusServiceItemViewModel>(async (service) => await ToggleSubscriptionCommandAsync(service));

		public ICommand RefreshCommand => new Command(async () => await getServices(force: true));

		/// <summary>
		/// Opens the journey-pattern group with the most patterns. On a tie, the first one in the
		/// original order wins.
		/// </summary>
		public ICommand GoToLongestJourney => new Command<DirectionItemViewModel>(async (directionModel) =>
				 await NavigateToJourneyPattern(directionModel.JourneyPatternsInThisDirection.OrderByDescending((o) => o.JourneyPatterns.Count).FirstOrDefault()));

		async Task ToggleSubscriptionCommandAsync(BusServiceItemViewModel service)
		{
			try
			{
				ViewModel.IsLoading = true;

				// A missing saved list starts as an empty one, so the first toggle subscribes.
				var subscriptions = App.Current.SettingsService.SavedSubscriptions ?? (new List<SubscriptionItem>());
				// Runs before the access token is read in either branch.
				await App.Current.AuthenticationManager.EnsureAuthenticated(true);

				var subscription = new SubscriptionItem(service.Name, service.TicketerCode, Dralenix.App.Services.Models.ApiV2.Response.AppNotificationActionEnum.ServiceLiveMap);
				// A saved entry with the same key and type means the user is subscribed, so this
				// toggle unsubscribes.
				if (subscriptions != null && subscriptions.Where((x) => x.Key == subscription.Key && x.Type == subscription.Type).Any())
				{
					await App.Current.TelraVoApiService.NotificationUnSubscribeToGroupAsync(App.Current.AuthenticationManager.AuthAccessToken, subscription.Key, subscription.Type);
					subscriptions.Remove(subscription);
				}
				else
				{
					await App.Current.TelraVoApiService.NotificationSubscribeToGroupAsync(App.Current.AuthenticationManager.AuthAccessToken, subscription.Key, subscription.Type);
					subscriptions.Add(subscription);
				}
				// The changed list is assigned back so that the setting holds the new state.
				App.Current.SettingsService.SavedSubscriptions = subscriptions;
			}
			catch (Exception ex)
			{
				await App.Current.HandleWebException(ex, Dralenix.App.Resources.ErrorResources.CannotSubscribeToService, Dralenix.App.Resources.AppResources.Subscriptions);
			}
			finally
			{
				// Runs on the main thread even after a failure, so the loading overlay always
				// clears and the flags match the saved list.
				Device.BeginInvokeOnMainThread(() =>
				{
					ViewModel.IsLoading = false;
					UpdateKnownSubscriptions();
				});
			}
		}

		void DateSelected_Event(object sender, DateChangedEventArgs e)
		{
			var newDate = e.NewDate;
			// Earlier dates are ignored; choosing today again reloads today's services.
			if (newDate >= DateTime.Now.Date)
			{
				// Not awaited. A past date never reaches the service load.
				getServices(newDate);
			}
		}

		void ShowHideSearchClicked(Object sender, EventArgs e)
		{
			ToggleSearchBar();
		}

		void ToggleSearchBar()
		{
			// An offset of 0 means the bar is shown, so the target becomes -100 and the bar hides.
			// Otherwise it returns to 0 and shows.
			var isUp = Searchbar.TranslationY == 0;

			var position = isUp ? -100d : 0d;
			var isDown = position == 0;
			Searchbar.FadeTo(isDown ? 1 : 0.5, 300);
			Searchbar.TranslateTo(0, position, 300, Easing.CubicInOut);
			Searchbar.HeightRequest = isDown ? 60 : 0;
			if (isDown) Searchbar.Focus();
			else
			{
				Searchbar.Unfocus();
				// Hiding the bar also clears the search text.
				ViewModel.SearchString = "";
			}
		}
	}
}
