/*
 * These xUnit tests walk a passenger through sign-in by phone code, by e-mail and password, by two
 * other login types, through registration, password reset and change, and through token expiry and
 * lost connectivity, asserting on the screen text each step returns. Each test builds its own
 * Phone. They read SMS codes, e-mail links and saved details from the lines in phone.Server.Log.
 * The helpers start from the landing page and chain into one another: PhonePage and LoginByEmail
 * sign in, Region gets past the region choice, and Account then opens the Account page. Two tests
 * change App.Current login settings, and one switches connectivity off and back on.
 */
using System;
using System.Linq;
using Dralenix.Companies;
using FenleNor.PassengerApp.Views.Account;
using Plugin.Connectivity;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace FenleNor.PassengerApp.Tests
{
    public class AccountTests
    {
        /// <summary>
        /// This is the text of the screen reached right after signing in, so the tests use it to
        /// show that sign-in worked.
        /// </summary>
        const string Regions = "Choose your ride";

        static string LastSms(Phone phone, string number)
        {
            // Last finds the most recent SMS to this number, so after a resend it returns the new
            // code. If no such line exists it throws InvalidOperationException, which fails the
            // test.
            var sms = phone.Server.Log.Last(l => l.StartsWith($"SMS to {number}: "));
            // This keeps the text after the last space. For example, "SMS to 07700900001: 123456"
            // gives "123456".
            return sms.Substring(sms.LastIndexOf(' ') + 1);
        }

        /// <summary>
        /// Landing page → Login → the phone page with the number typed and the terms agreed.
        /// </summary>
        static void PhonePage(Phone phone, string number)
        {
            phone.Tap("Login");
            phone.Type("Mobile number", number);
            DeviceScreen.Toggle("Phone number");
        }

        static string LoginByEmail(Phone phone, string email, string password)
        {
            phone.Tap("Login");
            phone.Tap("Login with email address");
            phone.Type("Enter your email address", email);
            phone.Type("Password", password);
            // The screen text after Next is returned so that callers can assert either the error
            // alert or the region screen.
            return phone.Tap("Next");
        }

        /// <summary>
        /// Picks a region and says no to the service updates it offers (asked twice).
        /// </summary>
        static void Region(Phone phone)
        {
            // Callers must already be on the region choice screen, as they are right after signing
            // in or registering.
            phone.Tap("Coastal Commuter");
            for (var i = 0; i < 2; i++)
            {
                phone.WaitFor("*** alert: Service Updates");
                DeviceScreen.Answer("No");
            }
        }

        static string Account(Phone phone)
        {
            Region(phone);
            // The start of the bracketed label is left open, so this matches any button label that
            // ends in "Account".
            phone.WaitFor("Account]");
            return phone.Tap("Account");
        }

        [Fact]
        public void LoginByPhone_WrongCodeStaysResendSendsANewCodeAndTheRightOneSignsIn()
        {
            using var phone = new Phone();
            PhonePage(phone, "07700900001");

            // Next on the phone page sends the first code and confirms the number on screen.
            Assert.Contains("We sent a code to 07700900001", phone.Tap("Next"));
            var first = LastSms(phone, "07700900001");
            // This picks a code that is sure to differ from the one sent: "111111" if the sent
            // code is "000000", otherwise "000000".
            phone.Type("Code", first == "000000" ? "111111" : "000000");
            var screen = phone.Tap("Next");
            Assert.Contains("That code is not right", screen);
            // Dismissing the error has to leave the app on the code page, so the same page can
            // resend.
            Assert.Contains("(LoginCodePage)", DeviceScreen.Answer("OK"));

            phone.Tap("Resend code");
            // There are exactly two SMS lines, the first send and the resend; the wrong code sent
            // nothing.
            Assert.Equal(2, phone.Server.Log.Count(l => l.StartsWith("SMS to 07700900001: ")));
            phone.Type("Code", LastSms(phone, "07700900001"));

            Assert.Contains(Regions, phone.Tap("Next"));
        }

        [Fact]
        public void LoginByPhone_TheNumberFieldTakesDigitsOnly()
        {
            using var phone = new Phone();
            phone.Tap("Login");

            // Next starts disabled and stays disabled until a number is typed.
            Assert.Contains("[Next] (disabled)", phone.Screen);
            var screen = phone.Type("Mobile number", "call me");
            Assert.Contains("[Next] (disabled)", screen);
            // Letters are dropped entirely, so the field stays empty.
            Assert.Contains("Mobile number: [____]", screen);
            // Dashes are dropped and the digits kept, so "0770-090-0001" shows as 07700900001.
            Assert.Contains("Mobile number: [07700900001]", phone.Type("Mobile number", "0770-090-0001"));
        }

        [Fact]
        public void LoginByEmail_WrongPasswordShowsTheErrorThenSignsIn()
        {
            using var phone = new Phone();

            var screen = LoginByEmail(phone, "robin@passenger.example", "wrong");
            Assert.Contains("The e-mail address or password is not right", screen);
            // Only the password is retyped after the alert, so this relies on the e-mail field
            // keeping its value.
            DeviceScreen.Answer("OK");

            phone.Type("Password", "Passw0rd!");
            Assert.Contains(Regions, phone.Tap("Next"));
        }

        [Fact]
        public void Register_CreatesTheAccountThenAsksTheExtraDetailsAndSavesThem()
        {
            using var phone = new Phone();
            phone.Tap("Register");
            phone.Type("Enter your first name", "Ann");
            phone.Type("Enter your last name", "Lee");
            phone.Type("Enter your email address", "ann@passenger.example");
            phone.Type("Password", "Secret12");
            phone.Type("Type your new password again", "Secret12");
            DeviceScreen.Toggle("Terms");

            Assert.Contains("Your account has been created.", phone.Tap("Submit"));
            phone.Tap("OK");
            Region(phone);
            phone.WaitFor("Booking information");
            phone.Tap("NEXT");
            phone.Type("StudentNumber", "S1234");
            phone.Tap("NEXT");
            DeviceScreen.Pick("Select", "Campus halls");
            phone.Tap("NEXT");
            phone.Type("Enter any requirements", "Step-free access");
            phone.Tap("NEXT");
            DeviceScreen.Pick("Country of origin", "France");
            DeviceScreen.Pick("Arrival airport", "Southampton");
            phone.Type("Flight number", "BA123");
            phone.Tap("NEXT");

            // Single fails if the details were saved zero times or more than once over all the
            // NEXT taps. The checks then look for JSON fragments from three different pages.
            var saved = phone.Server.Log.Single(l => l.StartsWith("Extra details for "));
            Assert.Contains("\"StudentNumber\":\"S1234\"", saved);
            Assert.Contains("\"Terms\":{\"Accepted\":true}", saved);
            Assert.Contains("\"Number\":\"BA123\"", saved);

            // The new rider gave no phone number and still reaches Support.
            phone.WaitFor(" Support]");
            SettingsTests.SendFeedback(phone, "No phone here");
        }

        [Fact]
        public void Passwords_TheResetLinkOfTheEmailSetsANewPassword()
        {
            using var phone = new Phone();
            phone.Tap("Login");
            phone.Tap("Login with email address");
            phone.Tap("Forgot password");
            phone.Type("Enter your email address", "sam@passenger.example");
            // The confirmation screen echoes the address the reset was sent to.
            Assert.Contains("sam@passenger.example", phone.Tap("Submit"));
            DeviceScreen.Answer("OK");

            var mail = phone.Server.Log.Single(l => l.StartsWith("E-mail to sam@passenger.example: "));
            // The reset link is the last word of the e-mail log line, in the same way LastSms
            // takes the code.
            var link = mail.Substring(mail.LastIndexOf(' ') + 1);
            // The link reaches the app as the "link" extra of a VIEW intent, and the test then
            // expects the reset page.
            DeviceScreen.NewIntent(new Android.Content.Intent("android.intent.action.VIEW").PutExtra("link", link));
            phone.WaitFor("# Reset password");
            phone.Type("Password", "Renewed99");
            phone.Type("Confirm password", "Renewed99");
            phone.Tap("Reset");

            // After Reset the test expects to be back where e-mail login can be chosen again.
            phone.Tap("Login with email address");
            phone.Type("Enter your email address", "sam@passenger.example");
            phone.Type("Password", "Renewed99");
            Assert.Contains(Regions, phone.Tap("Next"));
        }

        [Fact]
        public void Passwords_ChangePassword()
        {
            using var phone = new Phone();
            LoginByEmail(phone, "sam@passenger.example", "Passw0rd!");
            Account(phone);
            // Nothing in the app opens the page: the test opens it.
            phone.Open(() => new ChangePasswordPage());

            phone.Type("Current Password", "not it");
            phone.Type("Enter a new password", "Changed77");
            phone.Type("Type your new password again", "Changed77");
            // With a wrong current password the change must be refused, even though both new
            // fields match.
            Assert.Contains("Your password could not be changed.", phone.Tap("Change password"));
            DeviceScreen.Answer("OK");

            // Only the current password is retyped, so this relies on the two new-password fields
            // keeping "Changed77" after the alert.
            phone.Type("Current Password", "Passw0rd!");
            Assert.Contains("Your password has been changed.", phone.Tap("Change password"));
            DeviceScreen.Answer("OK");
            DeviceScreen.Back();

            phone.Tap("Sign out");
            // Signing out and failing with the old password shows the change reached the server,
            // not just the app.
            Assert.Contains("The e-mail address or password is not right", LoginByEmail(phone, "sam@passenger.example", "Passw0rd!"));
            DeviceScreen.Answer("OK");
            phone.Type("Password", "Changed77");
            Assert.Contains(Regions, phone.Tap("Next"));
        }

        [Fact]
        public void SignInWithMicrosoft_SignsInTheAccountTheServerMapsTheTokenTo()
        {
            using var phone = new Phone();
            // The login type is changed on App.Current settings before Login is tapped, so the
            // Login button follows the Office365 path.
            App.Current.NexStopAppSettings.Login.Type = LoginType.Office365;

            // No credentials are typed, yet tapping Login reaches the region screen.
            Assert.Contains(Regions, phone.Tap("Login"));
            Assert.Contains("Sign out", Account(phone));
            // The details page must show the first name of the account the token maps to.
            Assert.Contains("[Robin]", phone.Tap("Your details"));
        }

        [Fact]
        public void CognitoLogin_GoesStraightToTheHomePage()
        {
            using var phone = new Phone();
            App.Current.NexStopAppSettings.Login.Type = LoginType.Cognito;

            // With Cognito, tapping Login lands on a screen that already has the Account button,
            // with no region choice in between.
            Assert.Contains("Account]", phone.Tap("Login"));
        }

        [Fact]
        public void Session_AnExpiredTokenIsRefreshedAndALapsedSessionReturnsToTheLandingPage()
        {
            using var phone = new Phone();
            LoginByEmail(phone, "robin@passenger.example", "Passw0rd!");
            var settings = App.Current.SettingsService;
            var token = settings.AuthAccessToken;

            // Putting the expiry one minute in the past forces the app to refresh before its next
            // call.
            settings.TokenExpiry = DateTime.UtcNow.AddMinutes(-1);
            Assert.Contains("Sign out", Account(phone));
            Assert.NotEqual(token, settings.AuthAccessToken);
            Assert.True(settings.TokenExpiry > DateTime.UtcNow.AddMinutes(50));

            settings.TokenExpiry = DateTime.UtcNow.AddMinutes(-1);
            // An expired access token plus a refresh token the test expects the server to refuse
            // must send the app back to the landing page.
            settings.AuthRefreshToken = "ended";
            phone.Tap("Home");
            var screen = phone.WaitFor("[Register]");
            Assert.Contains("# (MainPage)", screen);
            Assert.Contains("[Login]", screen);
        }

        [Fact]
        public void Session_OfflineShowsNoInternetUntilTheNetworkIsBack()
        {
            using var phone = new Phone();
            PhonePage(phone, "07700900001");
            try
            {
                // Connectivity is restored in finally, so a failed assertion here does not leave
                // it switched off.
                CrossConnectivity.Device.IsConnected = false;
                Assert.Contains("No internet", phone.Tap("Next"));
                Assert.Contains("No internet", phone.Tap("RETRY"));
                // While offline, neither Next nor RETRY may reach the server, so no SMS line
                // appears.
                Assert.DoesNotContain(phone.Server.Log, l => l.StartsWith("SMS to "));
            }
            finally
            {
                CrossConnectivity.Device.IsConnected = true;
            }
            // Once back online, RETRY returns to the phone page with the typed number kept.
            Assert.Contains("Mobile number: [07700900001]", phone.Tap("RETRY"));
        }
    }
}
