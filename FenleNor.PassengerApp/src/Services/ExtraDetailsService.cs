/*
 * Drives the extra-details part of registration, and does nothing unless
 * SettingsService.IsRegistering is set. The constructor builds a modal stack of pages, one for
 * each configured section that is missing or invalid, and listens for "Save" messages. Each
 * message replaces the matching section of the shared ExtraDetailsModel. The whole model is then
 * written to SettingsService.ExtraDetails, so the settings hold the latest copy after every page.
 */
using FenleNor.PassengerApp.Views.Registration;
using Dralenix.Companies;
using Dralenix.Companies.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.Services
{
    public class ExtraDetailsService
    {
        public ExtraDetailsModel Details { get; private set; }

        public ExtraDetailsService()
        {

        }

        public ExtraDetailsService(RegistrationConfiguration configuration, ExtraDetailsModel details)
        {
            // With no registration in progress, the service stays inert and Details stays null. A
            // missing or empty page configuration also ends registration by clearing
            // IsRegistering.
            if (!App.Current.SettingsService.IsRegistering)
                return;
            if (configuration == null || configuration.Pages == null || configuration.Pages.Count <= 0)
            {
                App.Current.SettingsService.IsRegistering = false;
                return;
            }
            Details = details ?? new ExtraDetailsModel();

            // CreatePageFlow is async void and not awaited. The constructor therefore goes on to
            // SubscribeToEvents without waiting for the pages to be pushed or shown.
            CreatePageFlow(configuration, Details);

            SubscribeToEvents();
        }

        void SubscribeToEvents()
        {
            // Messages must use a string sender type with object data, and the subscriber key is
            // the literal "ExtraDetailsService". Data of any other type changes no section but
            // still triggers the write to settings.
            MessagingCenter.Subscribe<string, object>("ExtraDetailsService", "Save", (args, data) =>
            {
                if (data is Student)
                {
                    Details.Student = data as Student;
                }
                if (data is AcademicAccommodation)
                {
                    Details.AcademicAccommodation = data as AcademicAccommodation;
                }
                if (data is AccessibilityNeeds)
                {
                    Details.AccessibilityNeeds = data as AccessibilityNeeds;
                }
                if (data is Flight)
                {
                    Details.Flight = data as Flight;
                }
                if (data is Terms)
                {
                    Details.Terms = data as Terms;
                }
                App.Current.SettingsService.ExtraDetails = Details;
            });
        }

        static async void CreatePageFlow(RegistrationConfiguration configuration, ExtraDetailsModel details)
        {
            var pages = new List<Page>();
            if (configuration.Pages.Contains(RegistrationPage.Terms))
            {
                if (details.Terms == null || details.Terms.IsValid() == false)
                {
                    pages.Add(new TermsPage());
                }
            }
            if (configuration.Pages.Contains(RegistrationPage.Student))
            {
                if (details.Student == null || details.Student.IsValid() == false)
                {
                    pages.Add(new StudentDetailsPage());
                }
            }
            if (configuration.Pages.Contains(RegistrationPage.Accommodation))
            {
                if (details.AcademicAccommodation == null || details.AcademicAccommodation.IsValid() == false)
                {
                    pages.Add(new AcademicAccommodationDetailsPage());
                }
            }
            if (configuration.Pages.Contains(RegistrationPage.Accessibility))
            {
                if (details.AccessibilityNeeds == null || details.AccessibilityNeeds.IsValid() == false)
                {
                    pages.Add(new AccessibilityNeedsDetailsPage());
                }
            }
            if (configuration.Pages.Contains(RegistrationPage.Flight))
            {
                if (details.Flight == null || details.Flight.IsValid() == false)
                {
                    pages.Add(new FlightDetailsPage());
                }
            }
            //Always add this page at the end.
            pages.Add(new SaveExtraDetailsPage());
            var nav = new NavigationPage();
            // Pages are listed in display order (Terms, Student, Accommodation, Accessibility,
            // Flight, then save), reversed, and pushed in that order. This leaves the save page at
            // the bottom and the first listed page on top. Example: with Terms and Student
            // pending, the pushes are Save, Student, Terms, so Terms shows first and Save last.
            pages.Reverse();
            foreach (var page in pages)
            {
                NavigationPage.SetHasBackButton(page, false);
                await nav.PushAsync(page);
            }

            // The whole stack is presented modally over the current main page.
            await App.Current.MainPage.Navigation.PushModalAsync(nav);
        }
    }
}
