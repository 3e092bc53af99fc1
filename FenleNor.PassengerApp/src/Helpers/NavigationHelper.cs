/*
 * Moves the app between its pages, using the navigation of whatever App.Current.MainPage is at the
 * time of each call. ChangePage turns a page-change event into one of three actions: a pop to
 * root, a replacement of everything above the root, or a plain push. Many other methods just build
 * one page from their arguments and push it. The longer methods fetch data or read settings first,
 * and skip a choice when only one option exists: one service path, one journey pattern, one region
 * or one destination. Several of them report failures through App.Current's error helpers instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dralenix.App.Events;
using Dralenix.App.Resources;
using Dralenix.App.Services;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.App.ViewModels.Travel;
using Dralenix.Companies;
using FenleNor.PassengerApp.Views;
using FenleNor.PassengerApp.Views.Account;
using FenleNor.PassengerApp.Views.Bookings;
using FenleNor.PassengerApp.Views.Company;
using FenleNor.PassengerApp.Views.Payments;
using FenleNor.PassengerApp.Views.Tickets;
using FenleNor.PassengerApp.Views.Travel;
using Xamarin.Forms;
using FenleNor.PassengerApp.ViewModels;
using GalroZo.GoogleServices.Entities;
using Dralenix.App.Services.Models.ApiV2.Response;
using Dralenix.App.Services.Models.Api.Response;

namespace FenleNor.PassengerApp.Helpers
{
    public class NavigationHelper
    {
        /// <summary>
        /// Read anew on every access rather than stored, so after MainPage is swapped the helper
        /// acts on the new page's stack.
        /// </summary>
        INavigation navigation => App.Current.MainPage.Navigation;

        /// <summary>
        /// ToRoot wins over the other flags. Otherwise NavigateAfterGoingToRoot chooses between
        /// replacing the pages above the root and a plain push. In both cases Page is used when
        /// set, and TabbedPage only when Page is null. With neither page set, nothing happens.
        /// </summary>
        public async Task ChangePage(PageChangeEvent e)
        {
            if (e.ToRoot)
            {
                if (navigation.NavigationStack.Any())
                {
                    await navigation.PopToRootAsync();
                }
            }
            else
            {
                if (e.NavigateAfterGoingToRoot)
                {
                    if (e.Page != null)
                    {
                        // PopToRootThenNavigate returns void, so this branch completes
                        // synchronously with nothing to await.
                        NavigationExtensions.PopToRootThenNavigate(navigation, e.Page);
                    }
                    else
                    {
                        if (e.TabbedPage != null)
                        {
                            NavigationExtensions.PopToRootThenNavigate(navigation, e.TabbedPage);
                        }
                    }
                }
                else
                {
                    if (e.Page != null)
                    {
                        await navigation.PushAsync(e.Page);
                    }
                    else if (e.TabbedPage != null)
                    {
                        await navigation.PushAsync(e.TabbedPage);
                    }
                }
            }
        }


        /// <summary>
        /// Runs the pop on the main thread so it can be called from a background task; the returned
        /// task completes once the pop itself has finished.
        /// </summary>
        internal async Task PopAsync()
        {
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                await App.Current.MainPage.Navigation.PopAsync();
            });
        }

        /// <summary>
        /// Same main-thread hop as PopAsync, for a push.
        /// </summary>
        internal async Task PushAsync(Page page)
        {
            await Device.InvokeOnMainThreadAsync(async () =>
             {
                 await App.Current.MainPage.Navigation.PushAsync(page);
             });
        }

        /// <summary>
        /// One-way booking: the outbound date is now plus hoursBeforeBooking, truncated to
        /// midnight, so at 22:00 with 3 hours it is the next day. The return date, return stops and
        /// return service are null, and return passengers is 1.
        /// </summary>
        internal async Task ChooseDepartureTime(BookingConfigResponseModel config, ServiceBaseItem service, int passengers, BusStopViewModel pickup, BusStopViewModel dropoff, bool canRequest, int hoursBeforeBooking)
        {
            await App.Current.MainPage.Navigation.PushAsync(new SelectDepartureTimeView(
               config, DateTime.Now.AddHours(hoursBeforeBooking).Date, null, service, passengers, pickup, dropoff, canRequest, hoursBeforeBooking, null, null, null, 1));
        }

        /// <summary>
        /// Round-trip variant that passes the caller's outbound and return values through
        /// unchanged, including a null returnDate.
        /// </summary>
        internal async Task ChooseDepartureTime(BookingConfigResponseModel config, ServiceBaseItem service, int passengers, BusStopViewModel pickup, BusStopViewModel dropoff, bool canRequest, int hoursBeforeBooking, DateTime outboundDate, DateTime? returnDate, BusStopViewModel rtnPickup, BusStopViewModel rtnDropoff, ServiceBaseItem rtnService, int rtnPassengers)
        {
            await App.Current.MainPage.Navigation.PushAsync(new SelectDepartureTimeView(
              config, outboundDate, returnDate, service, passengers, pickup, dropoff, canRequest, hoursBeforeBooking, rtnPickup, rtnDropoff, rtnService, rtnPassengers));
        }

        internal async Task Departures(BusStopViewModel busStop)
        {
            await App.Current.MainPage.Navigation.PushAsync(new BusStopDeparturesPage(busStop));
        }

        internal static async Task JourneyPlannerPage()
        {
            await App.Current.MainPage.Navigation.PushAsync(new JourneyPlanner());
        }

        internal static async Task JourneyPlannerResultsPage(string origin, string destination, DirectionsRequestRespModel results)
        {
            await App.Current.MainPage.Navigation.PushAsync(new JourneyPlannerResults(origin, destination, results));
        }

        internal static async Task JourneyPlannerResultsDetailPage(Route route)
        {
            await App.Current.MainPage.Navigation.PushAsync(new JourneyPlannerResultsDetail(route));
        }

        /// <summary>
        /// There is no separate fare calculator: the region's tickets page lists the fares.
        /// </summary>
        internal static async Task FareCalculatorPage(BusServiceItemViewModel service)
        {
            await App.Current.MainPage.Navigation.PushAsync(new TicketsPage());
        }

        internal async Task PaymentPage()
        {
            await App.Current.MainPage.Navigation.PushAsync(new ReviewOrderPage());
        }

        /// <summary>
        /// Returns true and opens the stops page straight away only when there is exactly one
        /// service, its view model yields exactly one direction, and that direction holds exactly
        /// one journey-pattern group. Every other case returns false without navigating. From home
        /// the page is pushed on top; elsewhere it replaces the pages above the root.
        /// </summary>
        public static async Task<bool> IfOneServiceOneDirectionOneJourney(TelraVoServicesModel services, bool isHome = false)
        {
            if (services.Items.Count() == 1)
            {
                var item = services.Items.First();
                if (item != null)
                {
                    // The view model is enumerable; each element is a direction carrying its
                    // journey patterns.
                    var service = new BusServiceItemViewModel(item);
                    if (service.Count() == 1)
                    {
                        var direction = service.First();
                        if (direction != null)
                        {
                            if (direction.JourneyPatternsInThisDirection.Count() == 1)
                            {
                                var journeyPatterns = direction.JourneyPatternsInThisDirection.First();
                                if (journeyPatterns != null)
                                {
                                    var busStopsPage = new BusStopsPage(
                                        journeyPatterns.BusServiceItem,
                                        direction.Direction,
                                        journeyPatterns.JourneyPatterns,
                                        journeyPatterns.Waypoints
                                    );

                                    if (isHome)
                                    {
                                        await App.Current.MainPage.Navigation.PushAsync(busStopsPage);
                                    }
                                    else
                                    {
                                        // The event asks for the page to replace those above the
                                        // root rather than be pushed.
                                        var e = new PageChangeEvent
                                        {
                                            NavigateAfterGoingToRoot = true,
                                            Page = busStopsPage
                                        };
                                        await App.Current.NavigationService.ChangePage(e);
                                    }
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Chooses how to open a service from its JourneyPatternCount. Zero shows a message. One
        /// fetches the patterns and opens the first group. More asks the user to pick a destination
        /// locality and then, if several groups end there, one of those groups. Only the
        /// several-pattern path catches errors from the fetch; in the single-pattern path they
        /// reach the caller.
        /// </summary>
        internal async Task BusServicePage(BusServiceItemViewModel serviceItem)
        {
            var regionId = App.Current.SettingsService.Region.Id;
            if (serviceItem.JourneyPatternCount == 0)
            {
                await App.Current.DisplayErrorMessage("No journeys found", "There have been no journeys found for this service", "OK");
            }
            else if (serviceItem.JourneyPatternCount == 1)
            {
                var patterns = await App.Current.TelraVoApiService.GetJourneyPatternsForRegionAndServiceAsync(regionId, serviceItem.Id);
                // An empty fetch result is reported instead of opening a page, even when the item
                // counted one pattern.
                if (patterns.JourneyPatterns.Any())
                {
                    var pattern = patterns.JourneyPatterns.FirstOrDefault();
                    await navigation.PushAsync(new BusStopsPage(serviceItem, pattern.Direction, pattern.JourneyPatterns, pattern.Waypoints));
                }
                else
                {
                    await App.Current.DisplayErrorMessage("No journeys found", "There is now journey pattern for this region or service", "OK");
                }
            }
            else
            {
                try
                {
                    var patterns = await App.Current.TelraVoApiService.GetJourneyPatternsForRegionAndServiceAsync(regionId, serviceItem.Id);
                    // Holds one entry per group: the locality of its last stop. Duplicates stay in
                    // this list, where the count below needs them, and are removed only for the
                    // action sheet. For example, groups ending in X, X and Y show X and Y, and
                    // choosing X gives a count of 2.
                    var towards = patterns.JourneyPatterns.Select(x => x.JourneyPatterns.LastOrDefault()).Select(s => s.Locality).ToList();
                    string userSelectedTowards = await App.Current.MainPage.DisplayActionSheet("Select a destination", "Cancel", null, towards.Distinct().ToArray());
                    if (!string.IsNullOrEmpty(userSelectedTowards))
                    {
                        int count = towards.Count(x => x == userSelectedTowards);
                        if (count == 0)
                        {
                            await App.Current.DisplayErrorMessage("No journeys found", "There have been no journeys found for this service", "OK");
                            return;
                        }

                        // A single group ending at the chosen locality opens at once, with no
                        // second sheet.
                        if (count == 1)
                        {
                            var pattern = patterns.JourneyPatterns.Where(x => x.JourneyPatterns.LastOrDefault().Locality == userSelectedTowards).FirstOrDefault();
                            await navigation.PushAsync(new BusStopsPage(serviceItem, pattern.Direction, pattern.JourneyPatterns, pattern.Waypoints));
                            return;
                        }

                        // Lists the groups ending at the chosen locality, in the same order as the
                        // labels built next, so a label's index is also its group's index.
                        var matchingPatterns = patterns.JourneyPatterns.Where(x => x.JourneyPatterns.LastOrDefault().Locality == userSelectedTowards).ToList();
                        // Each label reads first stop name, a hyphen, last stop name, then the
                        // stop count, for example Market Square-Bus Station. (12 stops).
                        var journeys = matchingPatterns.Select(x => string.Format("{0}-{1}. ({2} stops)", x.JourneyPatterns.FirstOrDefault().Name, x.JourneyPatterns.LastOrDefault().Name, x.JourneyPatterns.Count)).ToList();
                        string response = await App.Current.MainPage.DisplayActionSheet(string.Format("There are {0} towards {1}", count, userSelectedTowards), "Cancel", null, journeys.ToArray());
                        if (!string.IsNullOrEmpty(response))
                        {
                            // A reply that matches no label gives -1 and ends without navigating;
                            // identical labels always resolve to the first matching group.
                            var index = journeys.IndexOf(response);
                            if (index < 0)
                                return;
                            var pattern = matchingPatterns[index];
                            await navigation.PushAsync(new BusStopsPage(serviceItem, pattern.Direction, pattern.JourneyPatterns, pattern.Waypoints));
                        }


                    }
                }
                catch (Exception ex)
                {
                    // Fetch and selection errors are handled here with a general message under the
                    // Services title.
                    await App.Current.HandleWebException(ex, "Cannot get journeys at this time. Please try again later", "Services");
                }
            }
        }

        /// <summary>
        /// Removes pages from the top of the stack down until it reaches one of pageType or a
        /// MainPage, which stays along with everything below it. For a stack of MainPage, A, B, C
        /// and type A, C and B are removed. Nothing is awaited, so the work is done before the task
        /// is returned.
        /// </summary>
        internal async Task ReturnToPage(Type pageType)
        {
            if (navigation.NavigationStack != null && navigation.NavigationStack.Any())
            {
                foreach (var p in navigation.NavigationStack.Reverse())
                {
                    var sameType = p.GetType() == pageType || p.GetType() == typeof(MainPage);
                    if (sameType)
                        break;
                    else
                        navigation.RemovePage(p);
                }
            }
        }

        /// <summary>
        /// Fetches the ticket, then shows it modally inside its own NavigationPage, giving the
        /// ticket page a navigation stack of its own. On any failure the error is shown, the cached
        /// ticket list is cleared and the main stack returns to its root.
        /// </summary>
        internal async Task OpenTicket(string ticketCode, int? tripId)
        {
            try
            {
                var ticket = await App.Current.DataManagementService.GetTicket(ticketCode, tripId, false);
                var page = new TicketPage()
                {
                    BindingContext = new Dralenix.App.ViewModels.Tickets.v2.MyTicketViewModel
                    {
                        TripTicketID = tripId,
                        Ticket = ticket
                    }
                };
                page.OnClosed += async (s, ea) =>
                {
                };
                await App.Current.MainPage.Navigation.PushModalAsync(new NavigationPage(page));

            }
            catch (Exception ex)
            {
                // BeginInvokeOnMainThread queues the message without waiting, so the cache clear
                // and the pop to root go ahead straight away.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await App.Current.HandleWebException(ex, ErrorResources.TicketNotAvailable, ErrorResources.TicketNotAvailableTitle);
                });
                App.Current.DataManagementService.ClearMyTicketsCache();
                await App.Current.MainPage.Navigation.PopToRootAsync();
            }
        }

        /// <summary>
        /// Replaces the pages above the root with the bookings page, but only when
        /// EnsureAuthenticated(true) reports success; otherwise nothing changes.
        /// </summary>
        internal async Task GoToMyBookings()
        {
            if (await App.Current.AuthenticationManager.EnsureAuthenticated(true))
            {
                NavigationExtensions.PopToRootThenNavigate(navigation, new MyBookingsPage());
            }
        }

        /// <summary>
        /// Same as GoToMyBookings, with the tabbed tickets page.
        /// </summary>
        internal async Task GoToMyTickets()
        {
            if (await App.Current.AuthenticationManager.EnsureAuthenticated(true))
            {
                NavigationExtensions.PopToRootThenNavigate(navigation, new MyTicketsTabbedPage());
            }
        }


        /// <summary>
        /// Start-up routing. With no saved region, the regions are fetched: more than one opens the
        /// region list, and none opens it empty. Exactly one is saved and sent on to destination
        /// routing, unless it has a PIN, in which case it goes to the access code page unsaved. A
        /// saved region goes straight to the PIN or destination check. Fetch errors show their own
        /// message under the Regions title.
        /// </summary>
        internal async Task RegionsOrHome()
        {
            var region = App.Current.SettingsService.Region;
            if (region == null)
            {
                try
                {
                    var regions = await BaseRegionViewModel.GetRegions();
                    if (regions.Items.Count() > 1)
                    {
                        //navigate to regions selection page
                        await App.Current.MainPage.Navigation.PushAsync(new RegionPage(regions.Items));
                    }
                    else
                    {
                        if (regions.Items.Count() == 1)
                        {
                            var first = regions.Items.FirstOrDefault();
                            // A null HasPin counts as no PIN.
                            if (!(first.HasPin ?? false))
                            {
                                App.Current.SettingsService.Region = new Dralenix.App.Services.Models.Api.Response.TelraVo.RegionModel(first);
                                await DestinationOrHome(first.Destinations);
                            }
                            else
                            {
                                await GoToAccessCodePage(first);
                            }
                        }
                        else
                        {
                            //navigate to regions selection page
                            await App.Current.MainPage.Navigation.PushAsync(new RegionPage(new List<Dralenix.App.Services.Models.Api.Response.TelraVo.RegionModel>()));
                        }
                    }
                }
                catch (Exception ex)
                {
                    await App.Current.DisplayErrorMessage("Regions", ex.Message, "OK");
                }
            }
            else
            {
                if (region.HasPin ?? false)
                {
                    await GoToAccessCodePage(region);
                }
                else
                {
                    await DestinationOrHome(region.Destinations);
                }
            }
        }

        public async Task GoToAccessCodePage(Dralenix.App.Services.Models.Api.Response.TelraVo.RegionModel r)
        {
            await App.Current.MainPage.Navigation.PushAsync(new AccessCodePage(r));
        }

        /// <summary>
        /// Ends at home when there are no destinations or one is already saved. A single
        /// destination is saved locally first. Only after a successful EnsureAuthenticated(true) is
        /// it sent to the server and followed by home; if sign-in fails it stays saved but no page
        /// opens. Several destinations open a list to choose from.
        /// </summary>
        internal async Task DestinationOrHome(List<DestinationModel> destinations)
        {
            if (destinations != null && destinations.Any())
            {
                if (App.Current.SettingsService.Destination != null)
                {
                    App.Current.Home();
                }
                else
                {
                    if (destinations.Count == 1)
                    {
                        var destination = destinations.FirstOrDefault();
                        App.Current.SettingsService.Destination = destination;
                        if (await App.Current.AuthenticationManager.EnsureAuthenticated(true))
                        {
                            try
                            {
                                // A failure of this call, of any kind, is ignored so that home
                                // still opens.
                                await App.Current.TelraVoApiService.SetUsersDestination((int)destination.Id, App.Current.AuthenticationManager.AuthAccessToken);
                            }
                            catch { }
                            App.Current.Home();
                        }
                    }
                    else
                    {
                        await App.Current.MainPage.Navigation.PushAsync(new DestinationPage(destinations));
                    }
                }
            }
            else
            {
                App.Current.Home();
            }
        }

        /// <summary>
        /// True only when result and its RoutePlanModel are both non-null and the plan has at least
        /// one entry.
        /// </summary>
        private bool HasBusStops(Dralenix.App.Services.Models.Api.Response.ServiceWidgetViewModel result)
        {
            if (result != null)
            {
                if (result.RoutePlanModel != null)
                {
                    return result.RoutePlanModel.Any();
                }
            }
            return false;
        }

        /// <summary>
        /// Picks the sign-in route from the configured login type. Cognito opens HomePage, and
        /// Office365 signs in in place and continues to region routing. The phone types open the
        /// phone login page, and the email types open the user and password page. A type not listed
        /// here does nothing.
        /// </summary>
        internal async Task GoToLoginPage()
        {
            var type = App.Current.NexStopAppSettings.Login.Type;
            if (type == LoginType.Cognito)
            {
                await App.Current.MainPage.Navigation.PushAsync(new HomePage());
            }
            else if (type == LoginType.Office365)
            {
                try
                {
                    // Sign-in, login, user fetch and region routing run in order; a failure at any
                    // step stops the rest and shows the login error.
                    var t = await App.Current.MSAL_AuthService.SignInAsync();
                    await App.Current.AuthenticationManager.LoginMSAL(t);
                    App.Current.SettingsService.User = await App.Current.AuthenticationManager.GetAsync();
                    await App.Current.NavigationService.RegionsOrHome();
                }
                catch (Exception ex)
                {
                    await App.Current.HandleWebException(ex, ErrorResources.LoginGeneralMessage, ErrorResources.LoginErrorTitle);
                }
            }
            else if (type == LoginType.Phone || type == LoginType.PhoneOrEmail)
            {
                await App.Current.MainPage.Navigation.PushAsync(new LoginPagePhone());
            }
            else if (type == LoginType.Email || type == LoginType.EmailOrPhone)
            {
                await App.Current.MainPage.Navigation.PushAsync(new LoginPageUserPass());
            }
        }

    }
}
