/*
 * Talks to the account API under api/v1/account and keeps the signed-in state in the shared
 * SettingsService. Login, registration, phone confirmation and token refresh write the returned
 * access token, refresh token and expiry there, and the read-only properties work out user and
 * token status from those stored values. Every request carries the app identifier header, most
 * also pass the optional analytics object, and the extra-details, update and get calls add the
 * stored access token as a bearer token. EnsureAuthenticated gives concurrent callers one shared
 * pending task, refreshes the token when it is within 30 seconds of expiry, and broadcasts an
 * UnAuthorised message when the session cannot be confirmed. Most methods rethrow Flurl HTTP
 * failures as plain exceptions whose message is the server's response body.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Dralenix.App.Events;
using Dralenix.App.Services;
using Dralenix.App.Services.Extensions;
using Dralenix.App.Services.Models.ApiV2;
using Dralenix.App.Services.Models.ApiV2.Request;
using Dralenix.Companies.Models;
using Flurl;
using Flurl.Http;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.Services
{
    public class AuthenticationManager : IAuthenticationManager
    {
        /// <summary>
        /// Route prefix joined to baseUrl by every endpoint here; UpdateUser and GetAsync use it
        /// bare, so they PATCH and GET api/v1/account itself.
        /// </summary>
        const string Prefix = "api/v1/account";

        readonly string baseUrl;
        /// <summary>
        /// Sent as the "identifier" header on every request; not readonly because SetAppIdentifier
        /// can swap it, and requests built afterwards carry the new value.
        /// </summary>
        private string appIdentifier;
        /// <summary>
        /// Placed into the body of the refresh, login, phone-confirm and MSAL login requests as
        /// ClientId.
        /// </summary>
        private readonly string appClient;
        /// <summary>
        /// Optional; when omitted it stays null and is still handed to AddBHAnalytics by each call
        /// that uses it.
        /// </summary>
        readonly Analytics BHAnalytics;
        SettingsService _settingsService;

        public AuthenticationManager(string baseUrl, string identifier, string appClient, SettingsService settings, Analytics bhAnalytics = null)
        {
            this.baseUrl = baseUrl;
            appIdentifier = identifier;
            BHAnalytics = bhAnalytics;
            _settingsService = settings;
            this.appClient = appClient;
        }

        public void SetAppIdentifier(string identifier)
        {
            appIdentifier = identifier;
        }

        /// <summary>
        /// A user counts as present whenever SettingsService holds any User object, whether or not
        /// a token is stored.
        /// </summary>
        public bool HasUser => _settingsService.User is object;

        public bool HasSkipped => !HasUser;

        /// <summary>
        /// Only checks that an access token string is stored, not whether it has expired;
        /// IsRefreshNeeded covers expiry.
        /// </summary>
        public bool IsAuthenticated => !string.IsNullOrEmpty(_settingsService.AuthAccessToken);
        public string AuthAccessToken => _settingsService.AuthAccessToken;
        /// <summary>
        /// Settable from inside the assembly; nothing in this class reads or writes it.
        /// </summary>
        public bool DirectToLogin { get; internal set; }
        /// <summary>
        /// Refresh is due 30 seconds before the stored expiry, compared in UTC: with expiry
        /// 10:00:00 and now 09:59:40, expiry minus 30 s is 09:59:30, which is earlier, so a refresh
        /// is needed. Never true without a token.
        /// </summary>
        public bool IsRefreshNeeded => IsAuthenticated && _settingsService.TokenExpiry.AddSeconds(-30) < DateTime.Now.ToUniversalTime();

        /// <summary>
        /// Pending result shared by all callers of EnsureAuthenticated until it completes; replaced
        /// only under successTaskLock and completed by _EnsureAuthenticated.
        /// </summary>
        TaskCompletionSource<bool> SuccessTask;
        readonly object successTaskLock = new object();

        /// <summary>
        /// Callers arriving while a check is still running receive the same task instead of
        /// starting another refresh. With required false and no stored user the result is false at
        /// once and no UnAuthorised message is sent; otherwise the token is checked.
        /// </summary>
        public Task<bool> EnsureAuthenticated(bool required = true)
        {
            lock (successTaskLock)
            {
                if (SuccessTask == null || SuccessTask.Task.IsCompleted)
                {
                    SuccessTask = new TaskCompletionSource<bool>();
                    if (!required && !HasUser)
                    {
                        SuccessTask.SetResult(false);
                    }
                    else
                    {
                        // Started inside the lock and not awaited; it runs synchronously up to its
                        // first await, so when no refresh is needed SuccessTask is already
                        // complete before its task is returned.
                        _EnsureAuthenticated();
                    }

                }
                return SuccessTask.Task;
            }
        }

        /// <summary>
        /// async void, so nothing awaits it; every outcome must end with SuccessTask completed or
        /// EnsureAuthenticated callers would never resume, which is why the catch resolves it too.
        /// </summary>
        private async void _EnsureAuthenticated()
        {
            // Ensure Token
            try
            {
                if (IsRefreshNeeded)
                {
                    // TryRefreshAsync reports an HTTP failure by throwing, so a failed refresh
                    // normally ends up in the catch block below, which sends the same message and
                    // result.
                    if (!await TryRefreshAsync())
                    {
                        MessagingCenter.Send(this, "UnAuthorised", new UserStatusEvent { Unauthorized = true });
                        SuccessTask.SetResult(false);
                        return;
                    }
                }
                else if (!IsAuthenticated)
                {
                    // No refresh is due yet no token is stored, so the session is treated as
                    // signed out.
                    MessagingCenter.Send(this, "UnAuthorised", new UserStatusEvent { Unauthorized = true });
                    SuccessTask.SetResult(false);
                    return;
                }
                // Reached with a still-valid token or after a successful refresh, whose new token
                // is already saved in settings.
                SuccessTask.SetResult(true);
            }
            catch (Exception )
            {
                MessagingCenter.Send(this, "UnAuthorised", new UserStatusEvent { Unauthorized = true });
                // Guards against a second SetResult, which throws on an already completed task, in
                // case the exception came after the result was set.
                if (SuccessTask != null && !SuccessTask.Task.IsCompleted)
                {
                    SuccessTask.SetResult(false);
                }
            }
        }


        /// <summary>
        /// Exchanges the stored refresh token for new tokens and saves them; returns true on
        /// success and otherwise throws, turning a Flurl HTTP error into an Exception carrying the
        /// response body.
        /// </summary>
        public async Task<bool> TryRefreshAsync()
        {
            try
            {
                var url = baseUrl.AppendPathSegment($"{Prefix}/refresh");
                var loginPhone = await url.WithHeader("identifier", appIdentifier)
                    .PostJsonAsync(new RefreshInputModel { RefreshToken = _settingsService.AuthRefreshToken, ClientId = appClient })
                    .ReceiveJson<LoginModel>();

                // Access token, refresh token and expiry are overwritten together, so
                // IsRefreshNeeded is computed from the new expiry.
                _settingsService.UpdateAuthDetails(loginPhone.access_token, loginPhone.refresh_token, loginPhone.expires);
                return true;
            }
            catch (FlurlHttpException fex)
            {
                throw new Exception(await fex.GetResponseStringAsync());
            }
        }

        /// <summary>
        /// First step of phone login: returns the server's UsernameModel and stores no tokens;
        /// LoginPhoneStepTwoAsync completes the sign-in.
        /// </summary>
        public async Task<UsernameModel> LoginPhoneStepOneAsync(LoginPhoneInputModel input)
        {
            try
            {
                var url = baseUrl.AppendPathSegment($"{Prefix}/app/login");
                return await url
                    .WithHeader("identifier", appIdentifier)
                    .AddBHAnalytics(BHAnalytics)
                    .PostJsonAsync(input)
                    .ReceiveJson<UsernameModel>();
            }
            catch (FlurlHttpException fex)
            {
                throw new Exception(await fex.GetResponseStringAsync());
            }
        }

        /// <summary>
        /// Posts the registration model as given, without filling in ClientId as Login does, and
        /// signs the user in by storing the returned tokens.
        /// </summary>
        internal async Task<LoginModel> Register(RegisterUserPassInputModel registerUserPass)
        {
            try
            {
                var url = baseUrl.AppendPathSegment($"{Prefix}/register");
                var loginPhone = await url
                    .WithHeader("identifier", appIdentifier)
                    .AddBHAnalytics(BHAnalytics)
                    .PostJsonAsync(registerUserPass)
                    .ReceiveJson<LoginModel>();

                _settingsService.UpdateAuthDetails(loginPhone.access_token, loginPhone.refresh_token, loginPhone.expires);

                return loginPhone;
            }
            catch (FlurlHttpException fex)
            {
                throw new Exception(await fex.GetResponseStringAsync());
            }
        }

        /// <summary>
        /// Sends the stored access token as a bearer token without checking its expiry first; a
        /// status code below 300 counts as success.
        /// </summary>
        internal async Task<bool> SaveExtraDetails(ExtraDetailsModel details)
        {
            try
            {
                var url = baseUrl.AppendPathSegment($"{Prefix}/register/extradetails");
                var response = await url
                    .WithHeader("identifier", appIdentifier)
                    .AddBHAnalytics(BHAnalytics)
                    .WithOAuthBearerToken(_settingsService.AuthAccessToken)
                    .PostJsonAsync(details);

                return response.StatusCode < 300;
            }
            catch (FlurlHttpException fex)
            {
                throw new Exception(await fex.GetResponseStringAsync());
            }
        }

        internal async Task<LoginModel> Login(LoginUserPassInputModel loginUserPass)
        {
            // Mutates the caller's model so the server receives this app's client id whatever the
            // caller set.
            loginUserPass.ClientId = appClient;

            try
            {
                var url = baseUrl.AppendPathSegment($"{Prefix}/login");
                var loginPhone = await url
                    .WithHeader("identifier", appIdentifier)
                    .AddBHAnalytics(BHAnalytics)
                    .PostJsonAsync(loginUserPass)
                    .ReceiveJson<LoginModel>();

                _settingsService.UpdateAuthDetails(loginPhone.access_token, loginPhone.refresh_token, loginPhone.expires);

                return loginPhone;
            }
            catch (FlurlHttpException fex)
            {
                throw new Exception(await fex.GetResponseStringAsync());
            }
        }

        /// <summary>
        /// Exchanges a token from an MSAL sign-in for this API's own tokens, which are then stored
        /// like any other login.
        /// </summary>
        internal async Task<LoginModel> LoginMSAL(string token)
        {
            try
            {
                var url = baseUrl.AppendPathSegment($"{Prefix}/loginMSAL");
                var loginPhone = await url
                    .WithHeader("identifier", appIdentifier)
                    .AddBHAnalytics(BHAnalytics)
                    .PostJsonAsync(new LoginMSALInputModel { ClientId = appClient, Token = token })
                    .ReceiveJson<LoginModel>();

                _settingsService.UpdateAuthDetails(loginPhone.access_token, loginPhone.refresh_token, loginPhone.expires);

                return loginPhone;
            }
            catch (FlurlHttpException fex)
            {
                throw new Exception(await fex.GetResponseStringAsync());
            }
        }

        public async Task<LoginModel> LoginPhoneStepTwoAsync(LoginPhoneAndCodeInputModel input)
        {
            try
            {
                // Set on the caller's input before posting, as in Login.
                input.ClientId = appClient;

                var url = baseUrl.AppendPathSegment($"{Prefix}/app/login/confirm");
                var loginPhone = await url
                    .WithHeader("identifier", appIdentifier)
                    .AddBHAnalytics(BHAnalytics)
                    .PostJsonAsync(input)
                    .ReceiveJson<LoginModel>();

                _settingsService.UpdateAuthDetails(loginPhone.access_token, loginPhone.refresh_token, loginPhone.expires);
                return loginPhone;
            }
            catch (FlurlHttpException fex)
            {
                throw new Exception(await fex.GetResponseStringAsync());
            }
        }

        public async Task<bool> ForgotPassword(ForgotPasswordInputModel input)
        {
            try
            {
                var url = baseUrl.AppendPathSegment($"{Prefix}/forgot-password");
                var response = await url
                    .WithHeader("identifier", appIdentifier)
                    .AddBHAnalytics(BHAnalytics)
                    .PostJsonAsync(input);
                return response.StatusCode < 300;
            }
            catch (FlurlHttpException fex)
            {
                throw new Exception(await fex.GetResponseStringAsync());
            }
        }

        /// <summary>
        /// The token argument goes into the body's Guid field and userId into Id; no bearer token
        /// is sent.
        /// </summary>
        public async Task<bool> ResetPasswordAsync(string token, string userId, string password)
        {
            try
            {
                var url = baseUrl.AppendPathSegment($"{Prefix}/reset-password");
                var response = await url
                    .WithHeader("identifier", appIdentifier)
                    .AddBHAnalytics(BHAnalytics)
                    .PostJsonAsync(new ResetPasswordInputModel { Id = userId, Guid = token, NewPassword = password });
                return response.StatusCode < 300;
            }
            catch (FlurlHttpException fex)
            {
                throw new Exception(await fex.GetResponseStringAsync());
            }
        }

        /// <summary>
        /// Confirms or refreshes the token before the PATCH; if that resolves false it throws "Not
        /// authenticated", which the Flurl-only catch lets through unchanged.
        /// </summary>
        public async Task<UserModel> UpdateUser(UpdateUserModel input)
        {
            try
            {
                if (await EnsureAuthenticated(true))
                {
                    var url = baseUrl.AppendPathSegment($"{Prefix}");
                    return await url
                        .WithHeader("identifier", appIdentifier)
                        .AddBHAnalytics(BHAnalytics)
                        .WithOAuthBearerToken(_settingsService.AuthAccessToken)
                        .PatchJsonAsync(input)
                        .ReceiveJson<UserModel>();
                }
                throw new Exception("Not authenticated");
            }
            catch (FlurlHttpException fex)
            {
                throw new Exception(await fex.GetResponseStringAsync());
            }
        }

        /// <summary>
        /// Clears the stored session first, so IsAuthenticated and HasUser are already false before
        /// the cache, cookies and company-specific services are torn down and the awaited sign-out
        /// steps run.
        /// </summary>
        public async Task SignoutAsync()
        {
            _settingsService.AuthAccessToken = string.Empty;
            _settingsService.AuthAccessToken = null;
            _settingsService.AuthRefreshToken = null;
            _settingsService.User = null;
            _settingsService.Company = null;
            _settingsService.Region = null;
            App.Current.DataManagementService.ClearCache();
            App.Current.NativeServices.ClearAllCookies();
            App.Current.DisposeServicesForCompanyChange();

            await App.Current.DeleteToken();
            // MSAL sign-out runs only when that service exists.
            if (App.Current.MSAL_AuthService is object)
            {
                await App.Current.MSAL_AuthService.SignOutAsync();
            }
        }

        /// <summary>
        /// Unlike UpdateUser, returns null when authentication cannot be confirmed, and HTTP errors
        /// propagate as FlurlHttpException without being rewrapped.
        /// </summary>
        public async Task<UserModel> GetAsync()
        {
            if (await EnsureAuthenticated(true))
            {
                var url = baseUrl.AppendPathSegment($"{Prefix}");
                return await url
                                .WithHeader("identifier", appIdentifier)
                                .AddBHAnalytics(BHAnalytics)
                                .WithOAuthBearerToken(_settingsService.AuthAccessToken)
                                .GetJsonAsync<UserModel>();
            }

            return null;
        }

        /// <summary>
        /// JSON request body for ForgotPassword.
        /// </summary>
        public class ForgotPasswordInputModel
        {
            public string Email { get; set; }
            public string RedirectUrl { get; set; }
        }

        /// <summary>
        /// Request body built by ResetPasswordAsync; Guid carries the reset token.
        /// </summary>
        public class ResetPasswordInputModel
        {
            public string Id { get; set; }
            public string Guid { get; set; }
            public string NewPassword { get; set; }
        }
    }
}
