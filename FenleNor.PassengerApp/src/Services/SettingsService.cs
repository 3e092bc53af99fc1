/*
 * Persists app settings, auth tokens and cached API results. Plain and JSON-serialized values go
 * to Xamarin.Essentials Preferences. Tokens, the password and the active ticket go through
 * GetSecureStorageIfPossible and SetSecureStorageIfPossible, which use SecureStorage and fall back
 * to Preferences when it throws. The access and refresh tokens and the expiry are mirrored in
 * private fields so repeated reads skip storage, and UpdateAuthDetails writes all three together.
 * Several cached responses live only in memory on the instance, and each stamps a companion date
 * when set so callers can judge how old the cache is.
 */
using Dralenix.App.Services;
using Dralenix.App.Services.Models;
using Dralenix.App.Services.Models.Api;
using Dralenix.App.Services.Models.Api.Response;
using Dralenix.App.Services.Models.Api.Response.Account;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.App.Services.Models.ApiV2;
using Dralenix.App.Services.Models.ApiV2.Response;
using Dralenix.App.ViewModels;
using Dralenix.App.ViewModels.Account;
using Dralenix.App.ViewModels.Notifications;
using Dralenix.App.ViewModels.Travel;
using Dralenix.Companies;
using Dralenix.Companies.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace FenleNor.PassengerApp.Services
{
    /// <summary>
    /// The in-memory caches and token mirrors belong to one instance, so another SettingsService
    /// instance does not see them until they reach storage.
    /// </summary>
    public class SettingsService
    {
        #region Constant Key Names

        //Access Token Used for Authentication
        private const string IdAccessToken = "access_token";
        //Id Token, received from either signing in, or refreshing
        private const string IdToken = "id_token";
        /// <summary>
        /// Key names in Preferences or secure storage; renaming one leaves whatever was saved under
        /// the old name unread on installed devices.
        /// </summary>
        private const string IdUseMocks = "use_mocks";
        private const string IdUrlBase = "url_base";
        private const string IdUseFakeLocation = "use_fake_location";
        private const string IdLatitude = "latitude";
        private const string IdLongitude = "longitude";
        private const string IdAllowGpsLocation = "allow_gps_location";
        private const string IdRefreshToken = "refresh_token";
        private const string IdExpiryDate = "expiry_date";
        private const string IdUserImage = "user_image";
        private const string IdUser = "user";
        private const string IdCompany = "company";
        private const string IdRegion = "region";
        private const string IdDestination = "destination";
        private const string IdUsername = "username";
        private const string IdPassword = "password";
        private const string IdOnboarding = "onboarding";
        private const string IdCardOrdering = "card_ordering";
        private const string IdFirebaseToken = "firebase_token";

        #endregion

        #region Default Values

        /// <summary>
        /// Fallbacks returned by getters when nothing is stored under the matching key.
        /// </summary>
        private readonly string AccessTokenDefault;
        private readonly string RefreshTokenDefault;
        private readonly string ExpiryDateDefault;
        private readonly string IdTokenDefault;

        //Debug Setup (Used for testing)
        private readonly bool UseMocksDefault;
        /// <summary>
        /// Not assigned in the constructor, so these keep their type defaults of false and 0;
        /// Longitude therefore falls back to "0".
        /// </summary>
        private readonly bool UseFakeLocationDefault;
        private readonly bool AllowGpsLocationDefault;
        private readonly double FakeLatitudeDefault;
        private readonly double FakeLongitudeDefault;

        #endregion

        #region Field Declarations

        //References to tokens that are in local memory for access from different threads - prevents crashes
        private string localAuthAccessToken;
        private string localRefreshToken;
        /// <summary>
        /// Null until the expiry is first read or set; once it holds any value, even
        /// DateTime.MinValue, storage is not read again.
        /// </summary>
        private DateTime? localTokenExpiry;
        #endregion

        /// <summary>
        /// Only sets defaults and reads nothing from storage; every value is loaded lazily by its
        /// getter.
        /// </summary>
        public SettingsService()
        {
            AccessTokenDefault = string.Empty;
            RefreshTokenDefault = string.Empty;
            // Kept as text so TokenExpiry can run it through DateTime.Parse the same way as a
            // stored expiry.
            ExpiryDateDefault = DateTime.MinValue.ToString();
            IdTokenDefault = string.Empty;
            // Mocks are on unless a value has been saved under use_mocks.
            UseMocksDefault = true;
            FakeLatitudeDefault = 52.60461;
        }
        private string UrlBaseDefault { get; }

        /// <summary>
        /// Returns the in-memory copy when it is non-empty, and otherwise blocks on storage; an
        /// empty stored token is cached as empty, so each read goes back to storage until a
        /// non-empty token arrives.
        /// </summary>
        public string AuthAccessToken
        {
            get
            {
                if (!string.IsNullOrEmpty(localAuthAccessToken))
                    return localAuthAccessToken;
                var securetoken = GetSecureStorageIfPossible(IdAccessToken).GetAwaiter().GetResult();
                localAuthAccessToken = securetoken;
                return securetoken;
            }
            set
            {
                // The field changes before the blocking storage write, so reads see the new token
                // without waiting for storage.
                localAuthAccessToken = value;
                // A null or empty token deletes the stored value rather than saving it.
                SetSecureStorageIfPossible(IdAccessToken, value).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Unlike the other tokens, kept only in Preferences and not mirrored in memory.
        /// </summary>
        public string AuthIdToken
        {
            get => Preferences.Get(IdToken, IdTokenDefault);
            set => Preferences.Set(IdToken, value);
        }

        public bool UseMocks
        {
            get => Preferences.Get(IdUseMocks, UseMocksDefault);
            set => Preferences.Set(IdUseMocks, value);
        }

        public bool UseFakeLocation
        {
            get => Preferences.Get(IdUseFakeLocation, UseFakeLocationDefault);
            set => Preferences.Set(IdUseFakeLocation, value);
        }

        /// <summary>
        /// Held as a string; the default is formatted with the current culture, so on a device that
        /// uses a comma as its decimal separator it reads back with a comma.
        /// </summary>
        public string Latitude
        {
            get => Preferences.Get(IdLatitude, FakeLatitudeDefault.ToString());
            set => Preferences.Set(IdLatitude, value);
        }

        public string Longitude
        {
            get => Preferences.Get(IdLongitude, FakeLongitudeDefault.ToString());
            set => Preferences.Set(IdLongitude, value);
        }

        public bool AllowGpsLocation
        {
            get => Preferences.Get(IdAllowGpsLocation, AllowGpsLocationDefault);
            set => Preferences.Set(IdAllowGpsLocation, value);
        }

        public string Username
        {
            get => Preferences.Get(IdUsername, string.Empty);
            set => Preferences.Set(IdUsername, value);
        }
        /// <summary>
        /// Stored in SecureStorage when possible, under the same key on every set.
        /// </summary>
        public string Password
        {
            // There is no in-memory copy, so each read hits storage; an absent password reads as
            // an empty string.
            get => GetSecureStorageIfPossible(IdPassword).GetAwaiter().GetResult();
            set => SetSecureStorageIfPossible(IdPassword, value).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Same caching as AuthAccessToken, with its own field and key.
        /// </summary>
        public string AuthRefreshToken
        {
            get
            {
                if (!string.IsNullOrEmpty(localRefreshToken))
                    return localRefreshToken;
                var securetoken = GetSecureStorageIfPossible(IdRefreshToken).GetAwaiter().GetResult();
                localRefreshToken = securetoken;
                return securetoken;
            }
            set
            {
                localRefreshToken = value;
                SetSecureStorageIfPossible(IdRefreshToken, value).GetAwaiter().GetResult();
            }
        }

        public DateTime TokenExpiry
        {
            get
            {
                if (localTokenExpiry.HasValue)
                    return localTokenExpiry.Value;
                // If nothing is stored, the fallback returns an empty string, and the default
                // expiry is parsed instead.
                var stored = GetSecureStorageIfPossible(IdExpiryDate).GetAwaiter().GetResult();
                // Parsing uses the current culture, matching the setter's value.ToString(); the
                // parsed value is cached, so later reads skip storage even when it is
                // DateTime.MinValue.
                var token = DateTime.Parse(string.IsNullOrEmpty(stored) ? ExpiryDateDefault : stored);
                localTokenExpiry = token;
                return token;
            }
            set
            {
                localTokenExpiry = value;
                // A DateTime's text is never empty, so this always saves rather than taking the
                // removal branch.
                SetSecureStorageIfPossible(IdExpiryDate, value.ToString()).GetAwaiter().GetResult();
            }
        }

        //This attempts to get it from secureStorage, but if it fails (throws an exception)
        //then it will be read from preferences
        public async Task<string> GetSecureStorageIfPossible(string key)
        {
            try
            {
                var attempt = await SecureStorage.GetAsync(key);
                // A missing key comes back as null; throwing sends control to the catch, so a
                // value saved earlier by the Preferences fallback is still found.
                if (attempt == null)
                    throw new Exception("Try preferences");
                return attempt;
            }
            catch (Exception)
            {
                // A key absent from both stores gives an empty string.
                return Preferences.Get(key, string.Empty);
            }
        }


        //This attempts to set it in secureStorage, but if it fails (throws an exception)
        //then it will be set to preferences
        public async Task SetSecureStorageIfPossible(string key, string value)
        {
            try
            {
                // Null or empty means delete: the key is removed from both stores so neither keeps
                // a stale copy.
                if(string.IsNullOrEmpty(value))
                {
                    SecureStorage.Remove(key);
                    Preferences.Remove(key);
                    return;
                }
                await SecureStorage.SetAsync(key, value);
                // After a successful secure write, the Preferences copy from any earlier failed
                // write is dropped, so only one store holds the value.
                Preferences.Remove(key);
            }
            catch (Exception)
            {
                // Any failure of the secure store ends here, including one during removal in the
                // empty-value branch, and the value goes to Preferences instead.
                Preferences.Set(key, value);
            }
        }

        /// <summary>
        /// Evaluating this reads Password from storage each time, blocking on SecureStorage.
        /// </summary>
        public bool HasCredentials => !string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password);
        /// <summary>
        /// Writes the access token, the refresh token and then the expiry, each blocking on
        /// storage; with no awaits inside, all three writes are done when the call returns.
        /// </summary>
        public async void UpdateAuthDetails(string authToken, string refreshToken, DateTime expiryDate)
        {
            AuthAccessToken = authToken;
            AuthRefreshToken = refreshToken;
            TokenExpiry = expiryDate;
        }


        
        /// <summary>
        /// Stored as the enum name under the literal key "Company". Setting null writes an empty
        /// string, which the getter turns back into null, and text that no longer parses also reads
        /// as null.
        /// </summary>
        public CompanyEnum? Company {
            get
            {
                var storedString = Preferences.Get("Company", (string)null);
                if (!string.IsNullOrEmpty(storedString) && Enum.TryParse<CompanyEnum>(storedString, out var result))
                    return result;
                return null;
            }
            set
            {
                var formatted = value.ToString();
                Preferences.Set("Company", formatted);
            }
        }

        /// <summary>
        /// Created on first read as a new GUID and saved, so later reads return the same value
        /// until preferences are cleared.
        /// </summary>
        public string InstallID
        {
            get
            {
                var id = Preferences.Get(nameof(InstallID), string.Empty);
                if (string.IsNullOrWhiteSpace(id))
                {
                    id = Guid.NewGuid().ToString();
                    Preferences.Set(nameof(InstallID), id);
                }
                return id;
            }
        }

        /// <summary>
        /// Stored as JSON; setting null saves the text "null", which deserializes back to null.
        /// </summary>
        public UserModel User
        {
            get => JsonConvert.DeserializeObject<UserModel>(Preferences.Get(IdUser, string.Empty));
            set => Preferences.Set(IdUser, JsonConvert.SerializeObject(value));
        }
        /// <summary>
        /// Same JSON round trip as User, under the region key.
        /// </summary>
        public RegionModel Region
        {
            get => JsonConvert.DeserializeObject<RegionModel>(Preferences.Get(IdRegion, string.Empty));
            set => Preferences.Set(IdRegion, JsonConvert.SerializeObject(value));
        }

        public DestinationModel Destination
        {
            get => JsonConvert.DeserializeObject<DestinationModel>(Preferences.Get(IdDestination, string.Empty));
            set => Preferences.Set(IdDestination, JsonConvert.SerializeObject(value));
        }

        /// <summary>
        /// Passes straight through to the private ticketTag property, which is backed by the
        /// "ticketTag" preference, so nothing is held in memory.
        /// </summary>
        public string TicketTag { get => ticketTag; set => ticketTag = value; }

        private string ticketTag { get => Preferences.Get("ticketTag", string.Empty); set => Preferences.Set("ticketTag", value); }

        public bool HasBeenWelcomed { get => Preferences.Get("HasBeenWelcomed", false); set => Preferences.Set("HasBeenWelcomed", value); }

        /// <summary>
        /// Same JSON round trip as User, under the firebase_token key.
        /// </summary>
        public UserTokenModel FirebaseToken { get => JsonConvert.DeserializeObject<UserTokenModel>(Preferences.Get(IdFirebaseToken, string.Empty)); set => Preferences.Set(IdFirebaseToken, JsonConvert.SerializeObject(value)); }






        #region Saved Data Methods

        /// <summary>
        /// Raw JSON behind SavedMyTickets, whose setter also stamps SavedMyTicketsDate.
        /// </summary>
        private string _SavedMyTickets { get => Preferences.Get("_SavedMyTickets", string.Empty); set => Preferences.Set("_SavedMyTickets", value); }
        /// <summary>
        /// If reading the stored date throws, DateTime.MinValue is returned, which makes the cache
        /// look as old as possible.
        /// </summary>
        public DateTime SavedMyTicketsDate
        {
            get
            {
                try
                {
                    return Preferences.Get("SavedMyTicketsDate", DateTime.MinValue);
                }
                catch (Exception)
                {
                    return DateTime.MinValue;
                }
            }
            set => Preferences.Set("SavedMyTicketsDate", value);
        }
        public ResultWithResponseModel<MyTicketModel> SavedMyTickets
        {
            get
            {
                var savedMyTickets = _SavedMyTickets;
                if (string.IsNullOrEmpty(savedMyTickets))
                    return null;
                var deserialized = JsonConvert.DeserializeObject<ResultWithResponseModel<MyTicketModel>>(savedMyTickets);
                // Cached is filled from the save time on every read, so it stays tied to when the
                // response was stored.
                if (deserialized.Result != null)
                {
                    deserialized.Result.Cached = SavedMyTicketsDate;
                }
                return deserialized;
            }
            set
            {
                // Serialized with JsonDefaultSettings, so null and default-valued members are left
                // out of the stored text.
                if (value != null)
                    _SavedMyTickets = JsonConvert.SerializeObject(value, Formatting.None, JsonDefaultSettings);
                else
                    _SavedMyTickets = null;
                // Stamped even when the cache is cleared with null.
                SavedMyTicketsDate = DateTime.Now;
            }
        }













        /// <summary>
        /// Held only in memory and lost when the instance goes; these dates are not stamped
        /// automatically, so whoever sets the dictionaries must set them too.
        /// </summary>
        public DateTime SavedTicketsDate { get; set; }
        public Dictionary<string, TicketsConfigurationModel> SavedTicketsByTag { get; set; }


        public DateTime SavedGroupTicketsDate { get; set; }
        /// <summary>
        /// Keyed by an int and then by a tag string.
        /// </summary>
        public Dictionary<int, Dictionary<string, TicketsConfigurationModel>> SavedGroupTicketsByGroupAndTag { get; set; }



        /// <summary>
        /// Builds a new settings object on each access. Reference loops are skipped, null and
        /// default-valued members are omitted, unknown members are ignored on read, and enums are
        /// written as camelCase strings, so a member named SomeValue becomes "someValue".
        /// </summary>
        internal static JsonSerializerSettings JsonDefaultSettings => new JsonSerializerSettings { ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore, MissingMemberHandling = MissingMemberHandling.Ignore, Converters = { new StringEnumConverter { NamingStrategy = new Newtonsoft.Json.Serialization.CamelCaseNamingStrategy() } } };

        /// <summary>
        /// Uses default serializer settings, unlike the other saved responses; setting null stores
        /// "null", which passes the empty check and deserializes to null.
        /// </summary>
        public TicketGroupModel SavedGroupTickets
        {
            get
            {
                var savedGroupTickets = Preferences.Get("SavedGroupTickets", "");
                if (string.IsNullOrEmpty(savedGroupTickets))
                    return null;
                var deserialized = JsonConvert.DeserializeObject<TicketGroupModel>(savedGroupTickets);
                return deserialized;
            }
            set
            {
                Preferences.Set("SavedGroupTickets", JsonConvert.SerializeObject(value));
            }
        }




        /// <summary>
        /// Raw JSON behind SavedMyBookings, whose setter also stamps SavedMyBookingsDate.
        /// </summary>
        private string _SavedMyBookings { get => Preferences.Get("_SavedMyBookings", string.Empty); set => Preferences.Set("_SavedMyBookings", value); }
        /// <summary>
        /// Falls back to DateTime.MinValue when reading throws, as SavedMyTicketsDate does.
        /// </summary>
        public DateTime SavedMyBookingsDate
        {
            get
            {
                try
                {
                    return Preferences.Get("SavedMyBookingsDate", DateTime.MinValue);
                }
                catch (Exception)
                {
                    return DateTime.MinValue;
                }
            }
            set => Preferences.Set("SavedMyBookingsDate", value);
        }
        /// <summary>
        /// Same pattern as SavedMyTickets but with no Cached stamp: the stored list comes back as
        /// saved, or null when nothing is stored.
        /// </summary>
        public List<BookingResponseModel> SavedMyBookings
        {
            get
            {
                var savedMyTickets = _SavedMyBookings;
                if (string.IsNullOrEmpty(savedMyTickets))
                    return null;
                var deserialized = JsonConvert.DeserializeObject<List<BookingResponseModel>>(savedMyTickets);
                return deserialized;
            }
            set
            {
                if (value != null)
                    _SavedMyBookings = JsonConvert.SerializeObject(value, Formatting.None, JsonDefaultSettings);
                else
                    _SavedMyBookings = null;
                SavedMyBookingsDate = DateTime.Now;
            }
        }



        public DateTime SavedServicesDate { get; set; }
        private TelraVoServicesModel _SavedServices;
        /// <summary>
        /// Memory-only cache; setting it, even to null, stamps SavedServicesDate with the local
        /// time.
        /// </summary>
        public TelraVoServicesModel SavedServices { 
            get
            {
                return _SavedServices;
            }
            set
            {
                _SavedServices = value;
                SavedServicesDate = DateTime.Now;
            }
        }



        private string _SavedSubscriptionItems
        {
            get => Preferences.Get("_SavedSubscriptionItems", string.Empty);
            set => Preferences.Set("_SavedSubscriptionItems", value);
        }
        /// <summary>
        /// Never returns null: when nothing is stored, an empty list comes back.
        /// </summary>
        public List<SubscriptionItem> SavedSubscriptions
        {
            get
            {
                var savedSubscriptionItems = _SavedSubscriptionItems;
                if (string.IsNullOrEmpty(savedSubscriptionItems))
                    return new List<SubscriptionItem>();

                //Special case to deal with devices that were previously not using subscribe to region
                var deserialized = JsonConvert.DeserializeObject<List<SubscriptionItem>>(savedSubscriptionItems);
                if (deserialized.Any(x => x.Type == AppNotificationActionEnum.ROI))
                    return deserialized;
                return deserialized.ToList();
            }
            set
            {
                // Duplicates are removed with Distinct before saving, using SubscriptionItem's own
                // equality; null clears the stored text.
                if (value != null)
                    _SavedSubscriptionItems = JsonConvert.SerializeObject(value.Distinct(), Formatting.None, JsonDefaultSettings);
                else
                    _SavedSubscriptionItems = null;
            }
        }

        /// <summary>
        /// Null is stored as an empty string, which the getter maps back to null.
        /// </summary>
        public ExtraDetailsModel ExtraDetails
        {
            get
            {
                var savedExtraDetails = Preferences.Get("ExtraDetails", string.Empty);
                if (string.IsNullOrEmpty(savedExtraDetails))
                    return null;
                return JsonConvert.DeserializeObject<ExtraDetailsModel>(savedExtraDetails);
            }

            set
            {
                if (value != null)
                {
                    var serialized = JsonConvert.SerializeObject(value, Formatting.None, JsonDefaultSettings);
                    Preferences.Set("ExtraDetails", serialized);
                }
                else
                    Preferences.Set("ExtraDetails", string.Empty);
            }
        }

        public bool IsRegistering { get => Preferences.Get("IsRegistering", false); set => Preferences.Set("IsRegistering", value); }














        public DateTime BookingConfigDate { get; set; }
        private BookingConfigResponseModel _BookingConfig;
        /// <summary>
        /// Memory-only; each set stamps BookingConfigDate with the local time.
        /// </summary>
        public BookingConfigResponseModel BookingConfig
        {
            get
            {
                return _BookingConfig;
            }
            set
            {
                _BookingConfig = value;
                BookingConfigDate = DateTime.Now;
            }
        }

        public DateTime SavedDocumentsDate { get; set; }
        private DocumentsResponseModel _SavedDocuments;
        /// <summary>
        /// Memory-only; each set stamps SavedDocumentsDate with the local time.
        /// </summary>
        public DocumentsResponseModel SavedDocuments
        {
            get
            {
                return _SavedDocuments;
            }
            set
            {
                _SavedDocuments = value;
                SavedDocumentsDate = DateTime.Now;
            }
        }

        
        public DateTime SavedTermsDate { get; set; }
        private TermsStatusResponse _SavedTermsStatus;
        /// <summary>
        /// TermsService.AgreeToTermsAsync sets this after the server accepts agreement, which also
        /// stamps SavedTermsDate; nothing survives a restart.
        /// </summary>
        public TermsStatusResponse SavedTermsStatus
        {
            get
            {
                return _SavedTermsStatus;
            }
            set
            {
                _SavedTermsStatus = value;
                SavedTermsDate = DateTime.Now;
            }
        }



        /// <summary>
        /// Stored as text; a null value's ToString is an empty string, so setting null reads back
        /// as null. Other values are written and parsed in the current culture's date format.
        /// </summary>
        public DateTime? SavedFriendDate
        {
            get
            {
                var date = Preferences.Get("SavedFriendDate", "");
                if (string.IsNullOrEmpty(date))
                    return null;
                return DateTime.Parse(date);
            }
            set
            {
                Preferences.Set("SavedFriendDate", value.ToString());
            }
        }
        /// <summary>
        /// Default-settings JSON; setting null stores "null", which deserializes back to null.
        /// </summary>
        public List<Friend> SavedFriends
        {
            get
            {
                var savedFriends = Preferences.Get("SavedFriends", "");
                if (string.IsNullOrEmpty(savedFriends))
                    return null;
                return JsonConvert.DeserializeObject<List<Friend>>(savedFriends);
            }
            set
            {
                Preferences.Set("SavedFriends", JsonConvert.SerializeObject(value));
            }
        }


        /// <summary>
        /// Goes through secure storage with the Preferences fallback and holds a ticket, a time and
        /// an optional int. Setting null serializes to the non-empty text "null", so it is written
        /// rather than removed, and reads back as null.
        /// </summary>
        public Tuple<TicketItem, DateTime, int?> SavedActiveTicket
        {
            get
            {
                var val = GetSecureStorageIfPossible("SavedActiveTicket").GetAwaiter().GetResult();
                if (string.IsNullOrEmpty(val))
                    return null;
                return JsonConvert.DeserializeObject<Tuple<TicketItem, DateTime, int?>>(val);
            }
            set
            {
                SetSecureStorageIfPossible("SavedActiveTicket", JsonConvert.SerializeObject(value)).GetAwaiter().GetResult();
            }
        }
        #endregion








    }
}
