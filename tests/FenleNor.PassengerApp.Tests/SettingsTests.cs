/*
 * Exercises the signed-in rider's account features: settings and sign-out, your details, account
 * deletion, support messages, friends, coach booking, the survey and health status. Each test
 * starts with SignIn, which signs in the seeded rider, picks Coastal Commuter, declines service
 * updates and waits for Home. Checks read the screen text each action returns and the server log,
 * whose lines such as "Account u-robin deleted" show what the server did. WaitGone and the
 * DeclineServiceUpdates loop deal with panels and alerts that come and go on their own timing.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace FenleNor.PassengerApp.Tests
{
    /// <summary>
    /// Settings, your details, delete account, help, friends, book a coach, survey and health status.
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// Signs the seeded rider in with the code the server texted, picks a region with no destinations and
        /// turns down the service updates offer: the phone ends on Home.
        /// </summary>
        static void SignIn(Phone phone)
        {
            // With no number given, the rider signed in is the seeded one, which later log lines
            // call u-robin and Robin Rider.
            phone.SignInWithCode();
            // The screen returned by the region tap is handed on, so an alert already showing
            // there gets answered.
            DeclineServiceUpdates(phone.Tap("Coastal Commuter"));
            phone.WaitFor("Welcome to Coastal Commuter");
        }

        /// <summary>
        /// Turns down the offer of service updates that Home makes to a signed-in rider.
        /// </summary>
        static void DeclineServiceUpdates(string screen)
        {
            // Answers "No" for as long as the screen each answer returns still shows the alert,
            // which covers a repeated offer. If the alert is not showing, nothing is answered.
            while (screen.Contains("*** alert: Service Updates"))
            {
                screen = DeviceScreen.Answer("No");
            }
        }

        /// <summary>
        /// Waits until TEXT has left the screen (a panel fading out).
        /// </summary>
        static void WaitGone(string text)
        {
            var watch = Stopwatch.StartNew();
            // The screen is read again on each pass, checked every 100 ms. The test fails once
            // 15000 ms have passed with the text still present.
            while (DeviceScreen.Show().Contains(text))
            {
                Assert.True(watch.ElapsedMilliseconds < 15000, $"'{text}' stayed on the screen");
                Thread.Sleep(100);
            }
        }

        [Fact]
        public void Settings_EntriesOpenAndSignOutReturnsToTheLandingPage()
        {
            using var phone = new Phone();
            SignIn(phone);

            Assert.Contains("Sign out", phone.Tap("Account"));
            // The settings page carries the app version text checked here.
            Assert.Contains("App version 1.0.1", phone.Tap("Settings and info"));
            DeviceScreen.Back();
            phone.Tap("Sign out");
            // Square brackets mark a tappable button in the screen text, so this waits for the
            // landing page's Skip button.
            phone.WaitFor("[Skip]");

            phone.Tap("Skip");
            phone.Tap("Coastal Commuter");
            var screen = phone.Tap("Account");
            // After sign-out, a guest's account menu offers Sign in and no details entry.
            Assert.Contains("Sign in", screen);
            Assert.DoesNotContain("Your details", screen);
        }

        [Fact]
        public void YourDetails_SavesNameAndEmailAndUploadsThePhoto()
        {
            using var phone = new Phone();
            SignIn(phone);
            phone.Tap("Account");
            phone.Tap("Your details");

            phone.Type("First name", "Robyn");
            phone.Type("Enter your email address", "robyn@passenger.example");
            phone.Tap("Update");
            phone.WaitFor("Account settings");
            var screen = phone.Tap("Your details");
            // Entry values appear in brackets, so these lines prove that the saved name and email
            // were loaded back into the form.
            Assert.Contains("[Robyn]", screen);
            Assert.Contains("[robyn@passenger.example]", screen);

            phone.Tap("Change photo");
            DeviceScreen.Answer("Choose a photo");
            phone.Tap("USE THIS PHOTO");
            // Waits until the uploaded image's path, named after the rider id, shows on the page.
            phone.WaitFor("images/users/u-robin.jpg");
        }

        [Fact]
        public void DeleteAccount_TheServerDeletesTheRider()
        {
            using var phone = new Phone();
            SignIn(phone);
            phone.Tap("Account");
            phone.Tap("Delete account");

            phone.Tap("DELETE MY ACCOUNT");

            phone.WaitFor("Your request to delete your account has been sent.");
            // With a string and a collection, Assert.Contains needs a log line equal to this text,
            // not just starting with it.
            Assert.Contains("Account u-robin deleted", phone.Server.Log);
        }

        /// <summary>
        /// Sends bus feedback with DETAILS from Support and waits for the thanks.
        /// </summary>
        internal static void SendFeedback(Phone phone, string details)
        {
            phone.Tap("Support");
            // Picks "Bus feedback" from the Issue picker before the details are typed.
            DeviceScreen.Pick("Issue", "Bus feedback");
            phone.Type("Details of the problem", details);
            phone.Tap("SEND MESSAGE");
            phone.WaitFor("Your message has been sent.");
        }

        [Fact]
        public void Help_SendsTheSupportRequest()
        {
            using var phone = new Phone();
            SignIn(phone);
            SendFeedback(phone, "The 7:40 was late");

            // The log line ends with the details followed by one space, so the match uses EndsWith
            // on that exact text.
            Assert.Contains(phone.Server.Log, l => l.Contains("to Operations: Bus feedback from Robin Rider") && l.EndsWith("The 7:40 was late "));
        }

        [Fact]
        public void Friends_AddsAndRemovesAFriend()
        {
            using var phone = new Phone();
            SignIn(phone);
            phone.Tap("Account");
            // Friends are listed as first name and last name separated by " | ".
            Assert.Contains("Sam | Walker", phone.Tap("Friends"));

            phone.Tap("ADD FRIEND");
            phone.WaitFor("Their first name");
            phone.Type("Their first name", "Alex");
            phone.Type("Their last name", "Moss");
            phone.Type("Their email address", "alex@passenger.example");
            phone.Tap("OK");
            phone.WaitFor("Friend added!");
            // Dismisses the "Friend added!" message so the list can be used again.
            phone.Tap("OK");
            // The tap removes the first listed friend, Sam Walker, and the friend just added
            // stays.
            var screen = phone.Tap("REMOVE FRIEND");

            Assert.Contains("Alex | Moss", screen);
            Assert.DoesNotContain("Sam | Walker", screen);
        }

        [Fact]
        public void BookACoach_SendsTheTripAndTheRequirements()
        {
            using var phone = new Phone();
            SignIn(phone);
            phone.Tap("Book a coach");

            phone.Type("Origin", "Lyndhurst");
            phone.Type("Destination", "Bournemouth");
            phone.Type("Number of passengers", "30");
            // The departure and return times are set through pickers named "time" and
            // "returntime".
            DeviceScreen.Pick("time", "09:30");
            DeviceScreen.Pick("returntime", "17:00");
            phone.Type("Your requirements", "Wheelchair access");
            phone.Tap("SEND REQUEST");

            phone.WaitFor("Your booking has been confirmed.");
            // Single fails if the booking reached the log more than once, or not at all.
            var request = phone.Server.Log.Single(l => l.Contains("to Coach hire: Book a coach from Robin Rider"));
            Assert.Contains("Origin: Lyndhurst", request);
            Assert.Contains("Your requirements: Wheelchair access", request);
        }

        [Fact]
        public void SurveyAndHealthStatus_AreAnsweredAndTheStatusIsSent()
        {
            using var phone = new Phone();
            SignIn(phone);
            // The survey panel must be gone before "Yes" is tapped. "Any additional comments?"
            // then shows as the follow-up.
            WaitGone("Any additional comments?");

            phone.Tap("Yes");
            phone.WaitFor("Any additional comments?");
            phone.Tap("CONFIRM");
            phone.WaitFor("Thank you for completing our quick survey!");

            phone.Tap("Account");
            // The health status panel follows the same pattern: wait until it is gone, answer Yes,
            // then confirm.
            WaitGone("Confirm Status");
            phone.Tap("Yes");
            phone.WaitFor("Confirm Status");
            phone.Tap("CONFIRM");
            phone.WaitFor("Thank you for confirming your health status.");
            Assert.Contains(phone.Server.Log, l => l.StartsWith("Health status from u-robin: covid19"));
        }

        [Fact]
        public void YourDetails_ABadEmailIsRefusedAndReadonlyAccountsOnlySeeTheirDetails()
        {
            using var phone = new Phone();
            SignIn(phone);
            phone.Tap("Account");
            phone.Tap("Your details");

            // The email check runs as the text is typed: "robin@" brings up the message at once.
            Assert.Contains("Please enter a valid email address", phone.Type("Enter your email address", "robin@"));
            // Update is refused with an alert, which must be answered before going Back.
            Assert.Contains("*** alert: Invalid details", phone.Tap("Update"));
            DeviceScreen.Answer("OK");
            DeviceScreen.Back();

            // Sets read-only mode directly on the running app's configuration. Going Home brings
            // back the service updates offer, which the loop declines.
            App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.ReadonlyAccount = true;
            DeclineServiceUpdates(phone.Tap("Home"));
            phone.Tap("Account");
            var screen = phone.Tap("Your details");
            Assert.Contains("robin@passenger.example", screen);
            // In read-only mode the details are still shown, but there is no Update button.
            Assert.DoesNotContain("[Update]", screen);
        }

        [Fact]
        public void BookACoach_AnIncompleteFormIsNotSent()
        {
            using var phone = new Phone();
            SignIn(phone);
            phone.Tap("Book a coach");

            phone.Tap("SEND REQUEST");

            phone.WaitFor("Form incomplete");
            // No log line mentions Coach hire, so the empty form never reached the server.
            Assert.DoesNotContain(phone.Server.Log, l => l.Contains("Coach hire"));
        }
    }
}
