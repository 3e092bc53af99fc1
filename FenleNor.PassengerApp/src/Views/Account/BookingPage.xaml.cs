/*
 * Lets a passenger send a booking request as a support enquiry. The constructor fills a
 * HelpViewModel from the stored user and makes it the page's BindingContext, so the bound form
 * fields start with the user's details. When Send is tapped, the handler sets the enquiry reason,
 * checks the required fields and the email format, and posts the form with device and app-version
 * headers through the API service. It then shows either an error dialog or a confirmation modal.
 * The view model's busy flag stops a second send from starting while one is running.
 */
using System;
using System.Collections.Generic;
using Dralenix.App.ViewModels.Company;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dralenix.App.Services.Models.Api.Request;
using Dralenix.App.Services.Models.ApiV2;
using Dralenix.App.Services.Helpers;
using FenleNor.PassengerApp.Views.Company;

namespace FenleNor.PassengerApp.Views.Account
{
    /// <summary>
    /// Not used. Should probably use travel/requestpickup (unfinished, but a better booking form)
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]    
    [Obsolete("Not used. Should probably use travel/requestpickup (unfinished, but a better booking form)")]
    public partial class BookingPage : ContentPage
    {
        /// <summary>
        /// The signed-in user, read once at construction and null when logged out. It is reused at
        /// send time for UserId.
        /// </summary>
        UserModel user;
        /// <summary>
        /// Casts the binding context on each access. This holds because the constructor sets a
        /// HelpViewModel.
        /// </summary>
        HelpViewModel ViewModel => (HelpViewModel)BindingContext;

        public BookingPage()
        {
            InitializeComponent();
            user = App.Current.SettingsService.User;
            BindingContext = new HelpViewModel()
            {
                IsLoggedOut = user == null,
                Username = user?.Username,
                Email = user?.Email,
                FirstName = user?.FirstName,
                LastName = user?.LastName,
                MobileNumber = user?.PhoneNumber.Number,
            };
        }

        async void Send_Clicked(object sender, EventArgs e)
        {
            // Does nothing, and shows nothing, when a send is already running or the device is
            // offline.
            if (!ViewModel.IsBusy && await App.IsOnline())
            {
                try
                {
                    // Reason is set again on every tap, so the null check on it below always
                    // passes.
                    ViewModel.Reason = Tuple.Create(HelpIssue.BookingRequest, "Booking Request");

                    // Email, reason, first and last name and message must be non-empty. The
                    // mobile number is not checked and may be sent empty.
                    if (!string.IsNullOrEmpty(ViewModel.Email) &&
                        (ViewModel.Reason != null) &&
                        !string.IsNullOrEmpty(ViewModel.FirstName) &&
                        !string.IsNullOrEmpty(ViewModel.LastName) &&
                        !string.IsNullOrEmpty(ViewModel.Message))
                    {
                        if (ViewModel.Email.IsEmailValid())
                        {
                            ViewModel.IsBusy = true;

                            // The third header pairs the company name with "version.build"; for
                            // example, version "2.3" and build "41" give "2.3.41".
                            if (!(await App.Current.ApiService.Support(new SupportInputModel()
                            {
                                Message = ViewModel.Message,
                                EmailAddress = ViewModel.Email,
                                EnquiryTypeCode = ViewModel.Reason.Item1,
                                EnquiryType = ViewModel.Reason.Item2,
                                FirstName = ViewModel.FirstName,
                                LastName = ViewModel.LastName,
                                MobileNumber = ViewModel.MobileNumber,
                                UserId = user?.Id
                            },
                            new Dictionary<string, string>(){
                                { "APP", "NSPASSENGER" },
                                { Xamarin.Essentials.DeviceInfo.Platform.ToString(), Xamarin.Essentials.DeviceInfo.Version.ToString() },
                                { App.Current.CompanyConfiguration.Company.Name, $"{DependencyService.Get<IAppVersion>().GetVersion()}.{DependencyService.Get<IAppVersion>().GetBuild()}" }
                            })).Success)
                            {
                                await App.Current.DisplayErrorMessage("Sending error", "We cannot send this form at this time. Please try again later", "ok");
                            }
                            else
                            {
                                await Navigation.PushModalAsync(new MessageModal());
                            }
                        }
                        else
                        {
                            await App.Current.DisplayErrorMessage("Form incomplete", "Your email address is invalid", "ok");
                        }
                    }
                    else
                    {
                        await App.Current.DisplayErrorMessage("Form incomplete", "Please fill out the form", "ok");
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from validation, the API call or the dialogs all end up here.
                    await App.Current.HandleWebException(ex, "We cannot get the bookings at this time. Please try again later", "Bookings");
                }

                // Reached after success, a failed send, a caught exception or failed validation,
                // so the busy flag is always cleared.
                ViewModel.IsBusy = false;
            }
        }
    }
}
