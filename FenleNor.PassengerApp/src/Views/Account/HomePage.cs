/*
 * Builds the side menu from the company feature configuration and the saved region, then hands it
 * to a HomePageViewModel after removing login-only items when no user is saved. On the first
 * appearance it runs one-time startup steps: a welcome dialog, a service-update subscription
 * prompt, extra-details handling and push-token association. Every appearance highlights the home
 * menu entry and reloads the active tickets. Menu taps are routed by each item's Link, TargetType
 * and Id. The initialLoad flag, set in Init and cleared in OnAppearing, links construction to the
 * first appearance, and the region field captured in Init is reused by later handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dralenix.App;
using Dralenix.App.Extensions;
using Dralenix.App.Models;
using Dralenix.App.Resources;
using Dralenix.App.Services.Models.Api.Response;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.App.TemplateSelectors;
using Dralenix.App.ViewModels.Account;
using Humanizer;
using FenleNor.PassengerApp.Services;
using FenleNor.PassengerApp.ViewModels;
using FenleNor.PassengerApp.Views.Components;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace FenleNor.PassengerApp.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        /// <summary>
        /// Region read once from settings in Init. SubscribeToRegion and the bus-services branch
        /// use this snapshot, while the rail and social branches read ViewModel.Region, which Init
        /// sets to the same object.
        /// </summary>
        RegionModel region;

        /// <summary>
        /// Casts BindingContext on each access, so it is only usable after Init has assigned the
        /// HomePageViewModel.
        /// </summary>
        private HomePageViewModel ViewModel { get => (HomePageViewModel)BindingContext; }

        /// <summary>
        /// Overwritten from the checkToken argument in Init. OnAppearing runs the one-time startup
        /// steps only while this is true, so a page built with HomePage(false) never runs them.
        /// </summary>
        bool initialLoad = true;

        public HomePage()
        {
            // Same as HomePage(true). This is the overload used when iOS rebuilds the root before
            // pushing a tabbed page, so that new page runs the first-appearance steps again.
            Init(true);

            InitializeComponent();

            #region activate feedback

            // Checks the Pages feature list, not the Menu list that drives the menu items, to
            // decide whether the survey question is shown.
            if (App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.Features.Pages.Contains(Dralenix.Companies.AppPage.PageSurvey))
            {
                SurveyComponent.ShowQuestion();
            }


            #endregion

        }

        /// <summary>
        /// checkToken only feeds initialLoad. Everything else matches the parameterless
        /// constructor.
        /// </summary>
        public HomePage(bool checkToken)
        {
            Init(checkToken);

            InitializeComponent();

            #region activate feedback

            if (App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.Features.Pages.Contains(Dralenix.Companies.AppPage.PageSurvey))
            {
                SurveyComponent.ShowQuestion();
            }


            #endregion

        }

        /// <summary>
        /// The service instance is discarded straight away, so whatever it does with the
        /// registration configuration and the stored extra details happens inside its constructor.
        /// </summary>
        static void ExtraDetails()
        {
            new ExtraDetailsService(App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.Registration, App.Current.SettingsService.ExtraDetails);
        }


        /// <summary>
        /// Items are appended in a fixed order, and that order is the menu order. Each optional
        /// item is gated either by the company Menu feature list or by data on the saved region.
        /// </summary>
        private void Init(bool checkToken)
        {
            initialLoad = checkToken;

            region = App.Current.SettingsService.Region;

            var menuItems = new List<MasterDetailPageMenuItem>();

            #region add menu items

            menuItems.Add(new MasterDetailPageMenuItem()
            {
                Id = 1,
                Title = Dralenix.App.Resources.AppResources.MenuServices,
                Icon = "fas, Bus",
                TargetType = typeof(Views.Travel.BusServicesPage),
                MenuScreen = false,
                RequiresLogin = false
            });

            if (App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.Features.Menu.Contains(Dralenix.Companies.AppPage.PageMyTickets))
            {
                menuItems.Add(new MasterDetailPageMenuItem()
                {
                    Id = 1,
                    Title = Dralenix.App.Resources.AppResources.MenuMyTickets,
                    Icon = "fas, IdCard",
                    TargetType = typeof(Views.Tickets.MyTicketsTabbedPage),
                    MenuScreen = false,
                    RequiresLogin = true
                });
            }

            if (App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.Features.Menu.Contains(Dralenix.Companies.AppPage.PagquameNo))
            {
                // Only a value of true selects the ClaimTickets title. Any other value shows
                // BuyTickets.
                var ticketTitle = App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.HasOnlyFrequameNoDefault == true
                    ? Dralenix.App.Resources.AppResources.ClaimTickets
                    : Dralenix.App.Resources.AppResources.BuyTickets;

                menuItems.Add(new MasterDetailPageMenuItem()
                {
                    Id = 1,
                    Title = ticketTitle,
                    Icon = "fas, TicketAlt",
                    TargetType = typeof(Views.Tickets.TicketsPage),
                    MenuScreen = false,
                    RequiresLogin = true
                });
            }

            // This item carries a Link, so MenuTapped_CommandAsync opens the browser and returns
            // before TargetType is used. MainPage is never instantiated for it.
            if (App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.Features.Menu.Any(page => page == Dralenix.Companies.AppPage.PageBuyBusPass))
            {
                menuItems.Add(new MasterDetailPageMenuItem()
                {
                    Id = 1,
                    Title = Dralenix.App.Resources.AppResources.MenuBuyBusPass,
                    TargetType = typeof(MainPage), //We are calling EXTERNAL functionality, which doesn't have a xamarin forms page implementation, so we need to use this as a FAKEOUT.
                    Link = $"{App.Current.CompanyConfiguration.Urls.DralenixBase}/buspass",
                    MenuScreen = false,
                    Icon = "fas id-card-alt",
                    Group = GroupName.BusinessManager
                });
            }

            if (App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.Features.Menu.Any(page => page == Dralenix.Companies.AppPage.PageGroupTickets))
            {
                menuItems.Add(new MasterDetailPageMenuItem()
                {
                    Id = 9,
                    Title = Dralenix.App.Resources.AppResources.MenuGroupTickets,
                    MenuScreen = false,
                    TargetType = typeof(Views.Tickets.GroupTicketsPage),
                    Icon = "fas, Briefcase",
                    Group = GroupName.BusinessManager,
                    RequiresLogin = true
                });
            }
            if (App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.Features.Menu.Any(page => page == Dralenix.Companies.AppPage.PageMyBasket))
            {
                menuItems.Add(new MasterDetailPageMenuItem()
                {
                    Id = 9,
                    Title = Dralenix.App.Resources.AppResources.MenuMyBasket,
                    MenuScreen = false,
                    TargetType = typeof(Views.Payments.CartPage),
                    Icon = "fas, ShoppingBasket",
                    Group = GroupName.BusinessManager,
                    RequiresLogin = true
                });
            }

            // The null-conditional together with == true means a missing region adds no bookings
            // entry.
            if (region?.HasBookableService == true)
            {
                menuItems.Add(new MasterDetailPageMenuItem()
                {
                    Id = 1,
                    Title = Dralenix.App.Resources.AppResources.MenuBookings,
                    Icon = "fa, CalendarAlt",
                    TargetType = typeof(MyBookingsPage),
                    MenuScreen = false,
                    RequiresLogin = true

                });
            }

            // Social and rail entries depend on region data rather than on feature flags, so they
            // appear only when the region has a handle or stations.
            if (region != null)
            {
                if (!string.IsNullOrEmpty(region.TwitterHandle))
                {
                    menuItems.Add(new MasterDetailPageMenuItem()
                    {
                        Id = 1,
                        Title = Dralenix.App.Resources.AppResources.MenuSocial,
                        Icon = "fab, Twitter",
                        TargetType = typeof(SocialUpdatesPage),
                        MenuScreen = false,
                        RequiresLogin = false
                    });
                }

                if (region.RailStations != null && region.RailStations.Any())
                {
                    menuItems.Add(new MasterDetailPageMenuItem()
                    {
                        Id = 1,
                        Title = Dralenix.App.Resources.AppResources.MenuRail,
                        Icon = "fas, Train",
                        TargetType = typeof(Views.Travel.RailDeparturesPage),
                        MenuScreen = false,
                        RequiresLogin = false
                    });
                }
            }
            if (App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.Features.Menu.Contains(Dralenix.Companies.AppPage.PageVehicles))
            {
                menuItems.Add(new MasterDetailPageMenuItem()
                {
                    Id = 1,
                    Title = Dralenix.App.Resources.AppResources.MenuVehicleStatus,
                    Icon = "fas, List",
                    TargetType = typeof(Views.Travel.VehiclesPage),
                    MenuScreen = false,
                    RequiresLogin = false
                });
            }
            if (App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.Features.Menu.Contains(Dralenix.Companies.AppPage.PageBookACoach))
            {
                menuItems.Add(new MasterDetailPageMenuItem()
                {
                    Id = 1,
                    Title = Dralenix.App.Resources.AppResources.MenuBookACoach,
                    Icon = "fas, CalendarCheck",
                    TargetType = typeof(BookACoach),
                    MenuScreen = false,
                    RequiresLogin = false
                });
            }
            if (App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.Features.Menu.Contains(Dralenix.Companies.AppPage.PageHelp))
            {
                // Id 99 is the value MenuTapped_CommandAsync checks before opening HelpPage with
                // the request-ticket template. A HelpPage item with any other Id would navigate
                // nowhere.
                menuItems.Add(new MasterDetailPageMenuItem()
                {
                    Id = 99,
                    Title = Dralenix.App.Resources.AppResources.MenuRequestATicket,
                    Icon = "fas, TicketAlt",
                    TargetType = typeof(HelpPage),
                    MenuScreen = false,
                    RequiresLogin = false
                });
            }
            if (App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.Features.Menu.Contains(Dralenix.Companies.AppPage.PageJourneys))
            {
                menuItems.Add(new MasterDetailPageMenuItem()
                {
                    Id = 98,
                    Title = Dralenix.App.Resources.AppResources.MenuJourneyPlanner,
                    Icon = "fas, Route",
                    TargetType = typeof(Views.Travel.JourneyPlanner),
                    MenuScreen = false,
                    RequiresLogin = false
                });
            }

            #endregion


            var hasUser = App.Current.SettingsService.User != null;

            // An item is kept when it needs no login, or when a user is saved. For example, with
            // no user the My Tickets entry (RequiresLogin true) is dropped and Services (false)
            // stays. With a user, every item stays.
            BindingContext = new HomePageViewModel(menuItems.Where(x => (hasUser && x.RequiresLogin) || (!x.RequiresLogin)).ToList());

            ViewModel.Region = region;
            ViewModel.IsLoading = false;

            // Started without awaiting, so construction does not wait for the terms check.
            TermsService.CheckAsync();
        }


        /// <summary>
        /// Declared async void because it overrides a void lifecycle method. The calls below are
        /// not awaited, so each runs on its own from its first await onward.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (initialLoad == true)
            {
                // Cleared before the steps run, so returning to this page from a pushed page skips
                // them.
                initialLoad = false;

                WelcomeMessage();

                SubscribeToRegion();


                ExtraDetails();

                AccociateFirebaseToken();
            }

            // Runs on every appearance so the home entry is re-highlighted after navigating back.
            Menu.HighlightMenu("home");

            // Runs on every appearance, so tickets bought or activated elsewhere show up on
            // return.
            CheckForActivquameNo();
        }

        /// <summary>
        /// Runs only when App.IsOnline reports true. Only a non-empty token is passed to
        /// App.UpdateToken, and any failure leaves the stored token untouched.
        /// </summary>
        static async Task AccociateFirebaseToken()
        {
            if (await App.IsOnline() == true)
            {
                try
                {
                    // If the dependency is not registered, the null-conditional yields a null
                    // task, and awaiting it throws. The catch below absorbs that exception.
                    var token = await DependencyService.Get<IFirebaseMessagingBackgroundDependency>()?.GetTokenCommand();
                    if (!string.IsNullOrEmpty(token))
                    {
                        App.Current.UpdateToken(token);
                    }
                }
                catch (Exception)
                {
                    //  We can fail because of the lack of Google play services we dont need to worry about it
                }
            }
        }

        /// <summary>
        /// Users who skipped sign-in get no ticket lookup. Others must pass
        /// EnsureAuthenticated(true), which can still turn isAuth false. When the ticket call
        /// fails, ViewModel.Tickets keeps its previous value.
        /// </summary>
        private async Task CheckForActivquameNo()
        {
            var isAuth = !App.Current.AuthenticationManager.HasSkipped;

            if (isAuth == true)
            {
                isAuth = await App.Current.AuthenticationManager.EnsureAuthenticated(true);
            }


            if (isAuth == true)
            {
                var myTicketResult = await App.Current.DataManagementService.GetMyTickets();
                if (myTicketResult.Success == true)
                {
                    // The purchased-tickets view model does the filtering. Only its
                    // ItemsActivquameNoAndTripsRightNow collection is shown on this page.
                    var ticketViewModel = new Dralenix.App.ViewModels.Tickets.TicketsPurchasedViewModel(myTicketResult.Result, false);
                    ViewModel.Tickets = ticketViewModel.ItemsActivquameNoAndTripsRightNow;
                }
            }
        }

        private async Task SubscribeToRegion()
        {
            // Users who skipped sign-in are never prompted.
            if (App.Current.AuthenticationManager.HasSkipped == true) { return; }

            try
            {

                // Any saved Scheduled or Disruption subscription counts as already answered, so
                // the prompt is not shown.
                if (App.Current.SettingsService.SavedSubscriptions.Any(x => x.Type == Dralenix.App.Services.Models.ApiV2.Response.AppNotificationActionEnum.Scheduled ||
                x.Type == Dralenix.App.Services.Models.ApiV2.Response.AppNotificationActionEnum.Disruption))
                {
                    return;
                }

                var result = await App.Current.MainPage.DisplayAlert("Service Updates",
                    $"Would you like to subscribe to service updates for {region.DisplayName}. This will allow us to send you information about the bus service, including changes to timetables and any disruptions to scheduled departures.", "Yes", "No");

                // Both answers first ensure authentication, then act on a Scheduled subscription
                // item for the region. Yes subscribes and No unsubscribes, so the choice is sent
                // to the notification settings either way.
                if (result == true)
                {
                    await App.Current.AuthenticationManager.EnsureAuthenticated(true);
                    await NotificationSettingsViewModel.Subscribe(new Dralenix.App.ViewModels.Notifications.SubscriptionItem(region.DisplayName, region.Name, Dralenix.App.Services.Models.ApiV2.Response.AppNotificationActionEnum.Scheduled));
                }
                else
                {
                    await App.Current.AuthenticationManager.EnsureAuthenticated(true);
                    await NotificationSettingsViewModel.UnSubscribe(new Dralenix.App.ViewModels.Notifications.SubscriptionItem(region.DisplayName, region.Name, Dralenix.App.Services.Models.ApiV2.Response.AppNotificationActionEnum.Scheduled));
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Shown at most once, guarded by HasBeenWelcomed. All three company strings must be
        /// non-empty, otherwise nothing is shown and the flag stays unset.
        /// </summary>
        private async void WelcomeMessage()
        {
            try
            {
                if (App.Current.SettingsService.HasBeenWelcomed)
                {
                    return;
                }

                var welcomeMessageTitle = FenleNor.PassengerApp.Resources.CompanyResourceVars.WelcomeTitle;
                var welcomeMessage = FenleNor.PassengerApp.Resources.CompanyResourceVars.WelcomeMessage;
                var welcomeMessageButton = FenleNor.PassengerApp.Resources.CompanyResourceVars.WelcomeButton;

                //  Ignore if properties not set
                if (string.IsNullOrEmpty(welcomeMessageTitle) || string.IsNullOrEmpty(welcomeMessage) || string.IsNullOrEmpty(welcomeMessageButton))
                {
                    return;
                }

                // The confirm result is not inspected. The flag is set and the steps below run
                // whichever button is chosen.
                await Modal.Confirm(welcomeMessageTitle.ToString(), welcomeMessage.ToString(), welcomeMessageButton.ToString().ToUpper(), AppResources.Close.ToString().ToUpper());
                App.Current.SettingsService.HasBeenWelcomed = true;

                var welcomeMessageAction = App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.WelcomeMessageAction;

                var eventArgs = new Dralenix.App.Events.PageChangeEvent();

                // Only these three pages are mapped. For any other configured value, both Page and
                // TabbedPage stay unset and ChangePage still receives the empty event args.
                // MyTickets goes through TabbedPage rather than Page.
                switch (welcomeMessageAction)
                {
                    case Dralenix.Companies.AppPage.PageServices:
                        eventArgs.Page = new Views.Travel.BusServicesPage();
                        break;
                    case Dralenix.Companies.AppPage.PagquameNo:
                        eventArgs.Page = new Views.Tickets.TicketsPage();
                        break;
                    case Dralenix.Companies.AppPage.PageMyTickets:
                        eventArgs.TabbedPage = new Views.Tickets.MyTicketsTabbedPage();
                        break;
                }


                // The loading indicator covers the whole navigation and is reset after it
                // completes.
                ViewModel.IsLoading = true;
                await App.Current.NavigationService.ChangePage(eventArgs);
                ViewModel.IsLoading = false;
            }
            catch (Exception)
            {

            }
        }

        #region Commands


        /// <summary>
        /// Each property read creates a new Command wrapping the async handler.
        /// </summary>
        public ICommand TicketTapped_Command => new Command<Dralenix.App.ViewModels.Tickets.TicketPurchasedViewModel>(async t => await TicketTapped_CommandAsync(t));

        public ICommand MenuTapped_Command => new Command<MasterDetailPageMenuItem>(async t => await MenuTapped_CommandAsync(t));


        /// <summary>
        /// IsBusy stops a second tap from starting another open while one is in progress.
        /// </summary>
        async Task TicketTapped_CommandAsync(Dralenix.App.ViewModels.Tickets.TicketPurchasedViewModel ticket)
        {
            if (!IsBusy)
            {
                IsBusy = true;
                ViewModel.IsLoading = true;

                // A TripId of 0 or less becomes null, so only real trip ids are forwarded. For
                // example, 0 gives null and 1234 gives 1234.
                var tripId = ticket.TripId > 0 ? ticket.TripId : null;
                await App.Current.NavigationService.OpenTicket(ticket.TicketCode, tripId);

                IsBusy = false;
                ViewModel.IsLoading = false;
            }
        }



        /// <summary>
        /// Logout items sign out first and then continue through the routing below. Link items open
        /// in the system browser and stop there. Everything else is dispatched by TargetType.
        /// </summary>
        async Task MenuTapped_CommandAsync(MasterDetailPageMenuItem item)
        {

            if (item.Logout == true)
            {
                await App.Current.AuthenticationManager.SignoutAsync();
            }

            if (!string.IsNullOrEmpty(item.Link))
            {
                await Browser.OpenAsync(new Uri(item.Link), new BrowserLaunchOptions()
                {
                    LaunchMode = BrowserLaunchMode.SystemPreferred,
                    TitleMode = BrowserTitleMode.Show,
                });
                return;
            }
            else if (item.TargetType == typeof(FenleNor.PassengerApp.Views.Travel.BusServicesPage))
            {
                try
                {
                    ViewModel.IsLoading = true;

                    if (await App.IsOnline() == true)
                    {
                        // The time argument is the time elapsed since midnight. For example, at
                        // 14:30 it is a TimeSpan of 14 hours 30 minutes.
                        var services = await App.Current.DataManagementService.GetServicesForRegionAsync(region.Id, DateTime.Now - DateTime.Now.Date, false);

                        // When the helper returns true for this service list, a second region
                        // fetch is started without awaiting and the method returns. When offline,
                        // on a false result, or after an exception, control falls through to the
                        // generic branch, which creates and pushes BusServicesPage.
                        var isValidRoute = await Helpers.NavigationHelper.IfOneServiceOneDirectionOneJourney(services, true);

                        if (isValidRoute)
                        {
                            var _ = App.Current.DataManagementService.GetServicesForRegionAsync(region.Id);
                            return;
                        }
                    }
                }
                catch (Exception)
                {

                }
                finally
                {
                    // Runs on the early return as well, so the indicator never stays on after this
                    // branch.
                    ViewModel.IsLoading = false;
                }
            }


            // This starts a fresh if-chain rather than continuing the one above, which is what
            // lets the bus-services fall-through reach the generic branch.
            if (item.TargetType == typeof(HelpPage))
            {
                if (item.Id == 99)
                {
                    // Opens HelpPage preset to the request-ticket issue, with a template body for
                    // the user to fill in.
                    await Navigation.PushAsync(new HelpPage(Dralenix.App.Services.Models.Api.Request.HelpIssue.RequestTicket, "Name:\r\nPick up location:\r\nDrop off location (School/Workplace):\r\nDays and time transport is required (e.g Monday AM):"));
                }

            }
            else if (item.TargetType == typeof(FenleNor.PassengerApp.Views.Travel.RailDeparturesPage))
            {
                // A single station opens directly. Several stations show an action sheet of names,
                // with null names shown as empty strings. Cancelling or dismissing the sheet does
                // nothing.
                if (ViewModel.Region.RailStations != null && ViewModel.Region.RailStations.Any() == true)
                {
                    if (ViewModel.Region.RailStations.Count == 1)
                    {
                        await Navigation.PushAsync(new FenleNor.PassengerApp.Views.Travel.RailTabbedPage(ViewModel.Region.RailStations.FirstOrDefault()));
                    }
                    else
                    {
                        var journeyOptions = ViewModel.Region.RailStations.Select(x => x.Name ?? "").ToList();
                        var action = await App.Current.MainPage.DisplayActionSheet(AppResources.SelectRailStation, AppResources.Cancel, null, journeyOptions.ToArray());

                        if (!string.IsNullOrEmpty(action) && action != AppResources.Cancel)
                        {
                            // Maps the chosen name back to its station by position. With two
                            // identical names, the first match is used.
                            var index = journeyOptions.IndexOf(action);

                            var rail = ViewModel.Region.RailStations[index];
                            await Navigation.PushAsync(new FenleNor.PassengerApp.Views.Travel.RailTabbedPage(rail));
                        }
                    }
                }
                else
                {
                    await App.Current.DisplayErrorMessage(ErrorResources.RailStationNotFoundTitle, ErrorResources.RailStationNotFound);
                }
            }
            else if (item.TargetType == typeof(SocialUpdatesPage))
            {
                if (!string.IsNullOrEmpty(ViewModel.Region.TwitterHandle))
                {
                    await Navigation.PushAsync(new SocialUpdatesPage(ViewModel.Region.TwitterHandle));
                }
                else
                {
                    await App.Current.DisplayErrorMessage(ErrorResources.NoSocialFeedTitle, ErrorResources.NoSocialFeed);
                }
            }
            else
            {
                // Requires TargetType to have a public parameterless constructor. MainPage, the
                // Link item's placeholder type, never reaches this point because the link branch
                // returns first.
                var page = (Page)Activator.CreateInstance(item.TargetType);

                if (page is TabbedPage)
                {
                    // On iOS, before a tabbed page is pushed, the root is replaced with a
                    // navigation page wrapping a new HomePage(). The push below then goes onto
                    // that new root.
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        Application.Current.MainPage = new NavigationPage(new HomePage());
                    }
                }

                // Pushes through the application's current MainPage rather than this page's
                // Navigation, so it targets the replaced root when the iOS branch ran.
                await Application.Current.MainPage.Navigation.PushAsync(page);
            }
        }
        #endregion
    }
}
