/*
 * Drives the passenger app through a Phone that taps and types by visible text, then asserts on
 * the screen text each step returns and on the fake server's request log. The Jobs tests take a
 * guest or a rider signed in by SMS code through choosing a region, the region access code, the
 * destination, the terms, settings, documents and switching company. The Rules tests check how
 * company settings shape the region list and when a destination is taken without asking. Tests
 * that need other companies or settings fill TestHead's static fields first and then relaunch with
 * DeviceScreen.Launch, because OnCreate reads those fields.
 */
using System;
using System.Linq;
using Android.OS;
using Dralenix.AppConfiguration.Droid;
using Dralenix.Companies;
using Dralenix.Companies.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace FenleNor.PassengerApp.Tests
{
    /// <summary>
    /// Regions, region PIN, destination, the home page and its menu, settings, documents and messages, and the
    /// change of company.
    /// </summary>
    public class RegionTests
    {
        #region Jobs

        /// <summary>
        /// Skip enters as a guest. Typing "coast" in lower case still finds "Coastal Commuter", so
        /// this search match does not depend on letter case.
        /// </summary>
        [Fact]
        public void Region_SearchNarrowsTheListAndTappingOneSavesIt()
        {
            using var phone = new Phone();
            phone.Tap("Skip");

            var screen = phone.Type("Searchbar", "coast");
            Assert.Contains("Coastal Commuter", screen);
            Assert.DoesNotContain("Waterside Commuter", screen);

            screen = phone.Tap("Coastal Commuter");
            Assert.Contains("Welcome to Coastal Commuter", screen);
            // A guest's menu leaves out the entries that need an account.
            Assert.Contains("Journey planner", screen);
            Assert.DoesNotContain("My tickets", screen);
        }

        [Fact]
        public void RegionPin_WrongCodeStays_RightCodeAsksForANameAndGoesOn()
        {
            using var phone = new Phone();
            SignIn(phone, "07700900123");
            // A signed-in rider meets the Service Updates alert first. The access code page can
            // only be read after that alert is answered.
            phone.Tap("Waterside Commuter");
            phone.WaitFor("Service Updates");
            DeviceScreen.Answer("No");
            // This rider is also asked for a name on the code page. The rider in
            // Destination_ChoiceIsSavedOnTheServerAndLeadsHome is not, so the field depends on who
            // signs in.
            var screen = phone.WaitFor("Access code");
            Assert.Contains("Your name", screen);

            phone.Type("Access code", "1111");
            screen = phone.Tap("Next");
            Assert.Contains("The code you entered is not valid.", screen);
            // The invalid-code alert must be dismissed before the fields can be typed into again.
            DeviceScreen.Answer("OK");

            phone.Type("Your name", "Ann");
            phone.Type("Access code", "4821");
            screen = phone.Tap("Next");
            Assert.Contains("Choose your employer", screen);
            // The name and the right code move on to the employer choice, and the account is
            // patched on the server with a 200 status.
            Assert.Contains(phone.Server.Log, l => l.StartsWith("PATCH /api/v1/account -> 200"));
        }

        [Fact]
        public void Destination_ChoiceIsSavedOnTheServerAndLeadsHome()
        {
            using var phone = new Phone();
            SignIn(phone, "07700900001");
            phone.Tap("Waterside Commuter");
            phone.WaitFor("Service Updates");
            DeviceScreen.Answer("No");
            // Number 07700900001 gets the code page with no name field.
            Assert.DoesNotContain("Your name", phone.WaitFor("Access code"));
            phone.Type("Access code", "4821");
            phone.Tap("Next");

            phone.Tap("Fawley Refinery");

            phone.WaitFor("Welcome to Waterside Commuter");
            // The "-> 2" prefix accepts any 2xx status for the destination PUT.
            Assert.Contains(phone.Server.Log, l => l.StartsWith("PUT /api/v2/me/destination -> 2"));
        }

        [Fact]
        public void Home_FirstAppearanceAsksForTermsSubscriptionAndWelcomes()
        {
            using var phone = new Phone();
            SignIn(phone, "07700900123");
            phone.Tap("Coastal Commuter");
            phone.WaitFor("Service Updates");
            DeviceScreen.Answer("No");

            // The terms page and the home page's subscription prompt race; either may come first.
            var asked = phone.WaitFor("We have updated our terms").Contains("*** alert: Service Updates");
            if (asked)
                DeviceScreen.Answer("No");
            phone.Tap("I AGREE");
            if (!asked)
            {
                phone.WaitFor("Service Updates");
                DeviceScreen.Answer("No");
            }
            var screen = phone.WaitFor("GET STARTED");

            Assert.Contains("Welcome to Coastal Commuter", screen);
            // "My tickets" shows for a signed-in rider, unlike the guest menu in the search test.
            Assert.Contains("My tickets", screen);
            Assert.Contains(phone.Server.Log, l => l.StartsWith("POST /api/v2/terms/status -> 200"));
        }

        [Fact]
        public void Settings_ShowTheEmployerAndChangeTheRegion()
        {
            using var phone = new Phone();
            phone.Tap("Skip");
            phone.Tap("Waterside Commuter");
            // A guest can enter the region code too, with no name field asked for.
            phone.Type("Access code", "4821");
            phone.Tap("Next");
            phone.Tap("Fawley Refinery");
            phone.Tap("Account");

            // The Employer entry shows the destination chosen a few steps earlier. Back returns to
            // the account menu so that Region can be tapped.
            Assert.Contains("Fawley Refinery", phone.Tap("Employer"));
            DeviceScreen.Back();
            phone.Tap("Region");
            var screen = phone.Tap("Coastal Commuter");

            Assert.Contains("Welcome to Coastal Commuter", screen);
        }

        [Fact]
        public void Documents_OpenFromSettings()
        {
            using var phone = new Phone();
            phone.Tap("Skip");
            phone.Tap("Coastal Commuter");
            phone.Tap("Account");
            phone.Tap("Settings and info");
            Assert.Contains("Conditions of carriage", phone.Tap("Policies"));
            phone.Tap("Privacy policy");
            // The tapped document goes to the browser, so the check reads the last recorded
            // address while holding the lock on that list.
            lock (Browser.OpenedAddresses)
                Assert.EndsWith("/documents/privacy.pdf", Browser.OpenedAddresses.Last());
        }

        [Fact]
        public void Company_IsChangedFromTheLandingPageOnlyWithSeveralCompanies()
        {
            using var phone = new Phone();
            // The default launch has a single company and offers no way to change it.
            Assert.DoesNotContain("Change company", phone.Screen);

            // Companies is set before the relaunch because TestHead.OnCreate passes it to the
            // mothership. It is never cleared afterwards.
            TestHead.Companies = new[] { CompanyEnum.NewForestNMTEnum, CompanyEnum.WinchesterSoAShuttleBus };
            DeviceScreen.Launch<TestHead>();
            var screen = phone.Tap("Change company");
            Assert.Contains("New Forest NMT", screen);
            Assert.Contains("Campus Shuttle Bus", screen);

            screen = phone.Tap("Campus Shuttle Bus");

            Assert.Contains("The campus shuttle bus in Winchester", screen);
            // After the switch, the new company's landing page still offers Change company, since
            // two companies are still configured.
            Assert.Contains("Change company", screen);
        }

        #endregion

        #region Rules

        [Fact]
        public void RegionTags_FilterTheListWhenRegionsOfSeveralTypesAreShown()
        {
            using var phone = new Phone();
            TestHead.Companies = new[] { CompanyEnum.NewForestNMTEnum };
            DeviceScreen.Launch<TestHead>();
            // With NewForestNMTEnum alone, Skip lists Forest Schools, which StartTests shows the
            // default launch leaving out.
            Assert.Contains("Forest Schools", phone.Tap("Skip"));

            phone.Tap("Filter");
            // Picking the School tag keeps the school region and drops the commuter ones.
            var screen = phone.Tap("School");

            Assert.Contains("Forest Schools", screen);
            Assert.DoesNotContain("Coastal Commuter", screen);
        }

        [Fact]
        public void RegionsToShow_ReplacesRegionsToIgnore()
        {
            using var phone = new Phone();
            TestHead.Companies = new[] { CompanyEnum.NewForestNMTEnum };
            // Configure changes only the first company's model. "coastal" is in both lists, and it
            // still shows while Forest regions outside RegionsToShow do not.
            TestHead.Configure = company =>
            {
                company.RegionsToShow = new[] { "waterside", "coastal" }.ToList();
                company.RegionsToIgnore = new[] { "coastal" }.ToList();
            };
            DeviceScreen.Launch<TestHead>();

            var screen = phone.Tap("Skip");

            Assert.Contains("Waterside Commuter", screen);
            Assert.Contains("Coastal Commuter", screen);
            // "Forest" would match both Forest Schools and Forest Commuter, so neither may be
            // listed.
            Assert.DoesNotContain("Forest", screen);
        }

        [Fact]
        public void OneDestination_IsTakenWithoutAsking()
        {
            using var phone = new Phone();
            SignIn(phone, "07700900001");
            phone.Tap("Forest Commuter");
            phone.WaitFor("Service Updates");
            DeviceScreen.Answer("No");

            // Forest Commuter goes straight to Home with no employer page. A destination PUT is
            // still logged, so the single destination is saved without a choice.
            var screen = phone.WaitFor("Welcome to Forest Commuter");

            Assert.DoesNotContain("Choose your employer", screen);
            Assert.Contains(phone.Server.Log, l => l.StartsWith("PUT /api/v2/me/destination -> 2"));
        }

        #endregion

        /// <summary>
        /// Signs in by phone through the landing page, reading the SMS code from the server's log; ends on the
        /// region list.
        /// </summary>
        static void SignIn(Phone phone, string number)
        {
            phone.SignInWithCode(number);
            // "Choose your ride" is the text this helper treats as the region list being ready.
            phone.WaitFor("Choose your ride");
        }

        /// <summary>
        /// The built head's start with other companies and filters: the companies given, and no region type filter.
        /// </summary>
        public class TestHead : MainActivityBase
        {
            /// <summary>
            /// Read in OnCreate and handed to mothership.Init. It stays set for every later launch
            /// in the same process.
            /// </summary>
            public static CompanyEnum[] Companies;
            /// <summary>
            /// Optional hook that changes the first company's model before App is built.
            /// </summary>
            public static Action<CompanyModel> Configure;

            /// <summary>
            /// Forms.Init runs before base.OnCreate. LoadApplication comes last, after Configure
            /// has changed the company model, so the new App starts with that model.
            /// </summary>
            protected override void OnCreate(Bundle bundle)
            {
                Forms.Init(this, bundle);
                base.OnCreate(bundle);
                Init(bundle);
                // The cast throws InvalidCastException if the registered IMothership is of another
                // type.
                var mothership = (LocalMothershipImplementation)DependencyService.Get<IMothership>();
                mothership.Init(this, true, Companies);
                // Only Companys[0] is passed to the hook; with no hook set, nothing is changed.
                Configure?.Invoke(mothership.AppConfiguration.Companys[0]);
                // Cleared at once so that the change applies to this launch only.
                Configure = null;
                LoadApplication(new App());
            }
        }
    }
}
