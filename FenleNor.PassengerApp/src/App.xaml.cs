using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Dralenix.App.Events;
using Dralenix.App.Resources;
using Dralenix.App.Services;
using Dralenix.App.Services.TelraVoApi;
using Dralenix.App.ViewModels.Travel;
using Dralenix.Companies;
using Dralenix.Companies.Models;
using Dralenix.Config;
using FenleNor.PassengerApp.Helpers;
using FenleNor.PassengerApp.Services;
using FenleNor.PassengerApp.Views.Account;
using FenleNor.PassengerApp.Views.Company;
using Flurl;
using Flurl.Http;
using GalroZo.Connectivity;
using GalroZo.GoogleServices;
using GalroZo.Native;
using Newtonsoft.Json.Linq;
using Plugin.Connectivity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// Sent as the identifier header and as the client id of the sign-in calls.
        /// </summary>
        const string AppIdentifier = "FenleNor.PassengerApp";

        /// <summary>
        /// A push token that arrived before the app was created; registered once it exists.
        /// </summary>
        internal static string PendingFirebaseToken;

        readonly Analytics analytics = new Analytics();

        public static new App Current => (App)Application.Current;

        public static IPlatformSpecific PlatformSpecific { get; set; }

        /// <summary>
        /// English names of the countries the device knows, in alphabetical order.
        /// </summary>
        public static string[] Countries => CultureInfo.GetCultures(CultureTypes.SpecificCultures)
            .Select(c => new RegionInfo(c.Name).EnglishName)
            .Distinct()
            .OrderBy(n => n)
            .ToArray();

        public static bool IsConnected => CrossConnectivity.Current.IsConnected;

        #region Services

        public SettingsService SettingsService { get; private set; }
        public DataManagementService DataManagementService { get; private set; }
        public NavigationHelper NavigationService { get; private set; }
        public AppConfigurationModel AppConfiguration { get; private set; }
        public CompanyModel CompanyConfiguration { get; private set; }
        public AuthenticationManager AuthenticationManager { get; private set; }
        public TelraVoApiService TelraVoApiService { get; private set; }
        public ApiService ApiService { get; private set; }
        public GoogleApiService GoogleApiService { get; private set; }
        /// <summary>
        /// The Microsoft sign-in service, made when the Office365 login first needs it; null for
        /// the other login types. Kept through a company change, because sign-out uses it after.
        /// </summary>
        public MSAL_AuthService MSAL_AuthService => _MSAL_AuthService
            ?? (NexStopAppSettings?.Login.Type == LoginType.Office365 ? _MSAL_AuthService = new MSAL_AuthService() : null);
        MSAL_AuthService _MSAL_AuthService;
        public NexStopAppSettings NexStopAppSettings { get; private set; }
        public INative NativeServices { get; private set; }
        public INfc NfcService { get; private set; }

        /// <summary>
        /// The only stop whose arrival is announced, when the rider picked one.
        /// </summary>
        public BusStopViewModel AlertOnlyBusStop { get; set; }

        #endregion

        public App()
        {
            InitializeComponent();

            SettingsService = new SettingsService();
            DataManagementService = new DataManagementService();
            NavigationService = new NavigationHelper();
            AppConfiguration = DependencyService.Get<IMothership>().AppConfiguration;

            PlatformSpecific = PlatformSpecific ?? DependencyService.Get<IPlatformSpecific>();
            NativeServices = DependencyService.Get<INative>();
            NfcService = DependencyService.Get<INfc>();

            // A refused or lapsed sign-in sends the rider back to the landing page to sign in again.
            MessagingCenter.Subscribe<AuthenticationManager, UserStatusEvent>(this, "UnAuthorised", (sender, e) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var stack = MainPage?.Navigation.NavigationStack;
                    if (stack != null && stack.Count == 1 && stack[0] is MainPage)
                        return;
                    MainPage = new NavigationPage(new MainPage());
                });
            });

            Authorize();

            if (PendingFirebaseToken != null)
            {
                UpdateToken(PendingFirebaseToken);
                PendingFirebaseToken = null;
            }
        }

        /// <summary>
        /// Picks the company (the saved one, else the only one, else the rider chooses), builds
        /// its services and shows the landing page, or the region flow for a stored user.
        /// </summary>
        public void Authorize()
        {
            var companys = AppConfiguration.Companys;
            var company = companys.FirstOrDefault(x => x.Id == SettingsService.Company);
            if (company == null && companys.Count == 1)
            {
                company = companys[0];
                SettingsService.Company = company.Id;
            }

            if (company == null)
            {
                MainPage = new NavigationPage(new CompanyPage());
                return;
            }

            CompanyConfiguration = company;
            BuildCompanyServices();

            MainPage = new NavigationPage(new MainPage());

            if (AuthenticationManager.HasUser)
            {
                NavigationService.RegionsOrHome();
            }
        }

        void BuildCompanyServices()
        {
            var baseUrl = CompanyConfiguration.Urls.DralenixBase;
            var passenger = CompanyConfiguration.AppConfiguration.TelraVoPassenger;

            AuthenticationManager = new AuthenticationManager(baseUrl, AppIdentifier, AppIdentifier, SettingsService, analytics);
            TelraVoApiService = new TelraVoApiService(baseUrl, AppIdentifier, analytics);
            ApiService = new ApiService(baseUrl, AppIdentifier, analytics, () => SettingsService.AuthAccessToken);
            GoogleApiService = new GoogleApiService(baseUrl + "google/");
            NexStopAppSettings = CompanyConfiguration.AppConfiguration.NexStop;

            Resources["HasOnlyFrequameNo"] = passenger.HasOnlyFrequameNoDefault;
        }

        /// <summary>
        /// Drops the services bound to the company. The Microsoft sign-in service is kept, because
        /// sign-out still signs out of it afterwards.
        /// </summary>
        public void DisposeServicesForCompanyChange()
        {
            AuthenticationManager = null;
            TelraVoApiService = null;
            ApiService = null;
            GoogleApiService = null;
            NexStopAppSettings = null;
        }

        /// <summary>
        /// A tapped company link: the password-reset link of the e-mail opens the page that sets
        /// the new password, with the link's reset token (guid) and user id.
        /// </summary>
        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            base.OnAppLinkRequestReceived(uri);
            if (uri.AbsolutePath.TrimEnd('/').EndsWith("/app/reset-password", StringComparison.OrdinalIgnoreCase))
            {
                var query = Url.Parse(uri.ToString()).QueryParams;
                MainPage.Navigation.PushAsync(new ResetPasswordView(query.FirstOrDefault("guid")?.ToString(), query.FirstOrDefault("id")?.ToString()));
            }
        }

        /// <summary>
        /// Shows a new home page, so its menu is built for the current user and region.
        /// </summary>
        public void Home()
        {
            MainPage = new NavigationPage(new HomePage());
        }

        #region Connectivity

        /// <summary>
        /// When offline, shows the no-internet notice (once) and answers false.
        /// </summary>
        public static async Task<bool> IsOnline()
        {
            if (IsConnected)
                return true;

            await Device.InvokeOnMainThreadAsync(async () =>
            {
                var navigation = Current?.MainPage?.Navigation;
                if (navigation != null && !navigation.ModalStack.OfType<NoInternetModal>().Any())
                {
                    await navigation.PushModalAsync(new NoInternetModal());
                }
            });
            return false;
        }

        #endregion

        #region Messages

        /// <summary>
        /// An alert with the title first; an empty button text means OK.
        /// </summary>
        public Task DisplayErrorMessage(string title, string message, string cancel = "OK")
        {
            if (string.IsNullOrEmpty(cancel))
                cancel = AppResources.OK;
            return Device.InvokeOnMainThreadAsync(() => MainPage.DisplayAlert(title, message, cancel));
        }

        /// <summary>
        /// The clients rethrow the server's answer as the message of a plain Exception; that
        /// answer is shown when it says something, else the caller's message.
        /// </summary>
        public Task HandleWebException(Exception ex, string message = null, string title = null)
        {
            var text = ex != null && ex.GetType() == typeof(Exception)
                ? GetTelraVoApiWebExceptionMessage(ex.Message, message)
                : message;
            if (string.IsNullOrEmpty(text))
                text = string.IsNullOrEmpty(ex?.Message) ? ErrorResources.GenericIssueWithRequest : ex.Message;

            return DisplayErrorMessage(string.IsNullOrEmpty(title) ? ErrorResources.Error : title, text);
        }

        public Task HandleWebException(string message, string title)
        {
            return DisplayErrorMessage(title, message);
        }

        /// <summary>
        /// Reads the readable text out of a server answer: the "message" of a JSON body, else its
        /// first entry of "messages" or "errors"; plain text is itself. Empty or unreadable answers
        /// give the fallback.
        /// </summary>
        public string GetTelraVoApiWebExceptionMessage(string exMessage, string fallback)
        {
            if (string.IsNullOrWhiteSpace(exMessage))
                return fallback;

            var trimmed = exMessage.Trim();
            if (!trimmed.StartsWith("{") && !trimmed.StartsWith("[") && !trimmed.StartsWith("\""))
                return exMessage;

            try
            {
                var token = JToken.Parse(trimmed);
                if (token.Type == JTokenType.String)
                    return (string)token;
                if (token is JObject body)
                {
                    var message = body.GetValue("message", StringComparison.OrdinalIgnoreCase);
                    if (message != null && message.Type == JTokenType.String && !string.IsNullOrEmpty((string)message))
                        return (string)message;

                    foreach (var name in new[] { "messages", "errors" })
                    {
                        if (body.GetValue(name, StringComparison.OrdinalIgnoreCase) is JArray list && list.Count > 0)
                            return list[0].ToString();
                    }
                }
                if (token is JArray array && array.Count > 0)
                    return array[0].ToString();
            }
            catch (Exception)
            {
            }
            return fallback;
        }

        /// <summary>
        /// For riders without an account: offers to sign in.
        /// </summary>
        public async Task UnauthorizedMessage(string message)
        {
            var signIn = await Device.InvokeOnMainThreadAsync(() => MainPage.DisplayAlert(AppResources.MenuSignin, message, AppResources.MenuSignin, AppResources.Cancel));
            if (signIn)
            {
                await NavigationService.GoToLoginPage();
            }
        }

        #endregion

        #region Push token

        /// <summary>
        /// Keeps the device's push token and registers it for the signed-in rider.
        /// </summary>
        public async void UpdateToken(string token)
        {
            if (string.IsNullOrEmpty(token))
                return;

            SettingsService.FirebaseToken = new UserTokenModel { Token = token };

            if (AuthenticationManager == null || !AuthenticationManager.HasUser)
                return;

            try
            {
                if (await AuthenticationManager.EnsureAuthenticated(false))
                {
                    await DeviceTokenUrl()
                        .WithHeader("identifier", AppIdentifier)
                        .WithOAuthBearerToken(AuthenticationManager.AuthAccessToken)
                        .PutJsonAsync(new { token });
                }
            }
            catch (Exception)
            {
                // Push messages are optional; the token is sent again on the next start.
            }
        }

        /// <summary>
        /// Forgets the push token at sign-out and removes it from the server. Sign-out has already
        /// dropped the session, so the call names the device by its token alone.
        /// </summary>
        public async Task DeleteToken()
        {
            var stored = SettingsService.FirebaseToken;
            SettingsService.FirebaseToken = null;

            if (stored == null || CompanyConfiguration == null)
                return;

            try
            {
                await DeviceTokenUrl()
                    .WithHeader("identifier", AppIdentifier)
                    .SendJsonAsync(System.Net.Http.HttpMethod.Delete, new { token = stored.Token });
            }
            catch (Exception)
            {
            }
        }

        Url DeviceTokenUrl() => CompanyConfiguration.Urls.DralenixBase.AppendPathSegment("api/v2/notifications/device-token");

        #endregion

        #region Location

        /// <summary>
        /// The last known position when it is no older than the given minutes, else a fresh fix;
        /// null when the device has none.
        /// </summary>
        public async Task<Location> GetLastKnownLocationWithinTimeframe(int minutes)
        {
            try
            {
                var location = await Geolocation.GetLastKnownLocationAsync();
                if (location != null && location.Timestamp >= DateTimeOffset.UtcNow.AddMinutes(-minutes))
                    return location;

                return await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10)));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The last known position whatever its age, else a fresh fix; null when the device has
        /// none.
        /// </summary>
        public async Task<Location> GetLastLocationAsync()
        {
            try
            {
                return await Geolocation.GetLastKnownLocationAsync()
                    ?? await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10)));
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion
    }

    public static class AppExtensions
    {
        /// <summary>
        /// A new or rotated push token. It can arrive before the app exists (app null); it is then
        /// kept and registered when the app starts.
        /// </summary>
        public static void FirebaseTokenNotification(this App app, string token)
        {
            if (app == null)
            {
                App.PendingFirebaseToken = token;
                return;
            }
            app.UpdateToken(token);
        }
    }
}
