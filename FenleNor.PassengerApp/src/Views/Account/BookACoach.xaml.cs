/*
 * Collects a coach booking request and submits it as a support enquiry. The constructor reads the
 * stored user once and fills the view model with their contact details and a fixed BookACoach
 * reason; when no user is stored, the fields start empty and IsLoggedOut is set. While the page is
 * visible, it shows error messages from the view model in a modal. Send checks the form, the
 * connection and the email address, calls the support API, and returns to the root page on
 * success.
 */
using System;
using System.Linq;
using Dralenix.App.Behaviors;
using Dralenix.App.Resources;
using Dralenix.App.Services.Models.Api.Request;
using Dralenix.App.Services.Helpers;
using Dralenix.App.Services.Models.ApiV2;
using Dralenix.App.ViewModels;
using Dralenix.App.ViewModels.Company;
using FenleNor.PassengerApp.Views.Components;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using UserModel = Dralenix.App.Services.Models.ApiV2.UserModel;

namespace FenleNor.PassengerApp.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Obsolete("Not used. Should probably use travel/requestpickup (unfinished, but a better booking form)")]
    public partial class BookACoach : ContentPage
    {
        /// <summary>
        /// Captured once at construction; its Id is sent with the request, or null when logged out.
        /// </summary>
        private UserModel user;

        private BookACoachViewModel ViewModel => (BookACoachViewModel) BindingContext;

        public BookACoach()
        {
            InitializeComponent();

            user = App.Current.SettingsService.User;

            BindingContext = new BookACoachViewModel
            {
                Reason = new Tuple<HelpIssue, string>(HelpIssue.BookACoach, "Book a coach"),
                OneWayOnly = false,
                IsLoggedOut = user == null,
                Username = user?.Username,
                Email = user?.Email,
                FirstName = user?.FirstName,
                LastName = user?.LastName,
                MobileNumber = user?.PhoneNumber.Number
            };
        }

        protected override void OnAppearing()
        {
            // Paired with the Unsubscribe in OnDisappearing so each appearance registers a single
            // handler; Item1 is the modal title and Item2 its body.
            MessagingCenter.Subscribe<string, Tuple<string, string>>("BookACoachViewModel", "Error",
                async (sender, msg) => { await Modal.MessageWithClose(msg.Item1, msg.Item2, "OK"); });
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<string, Tuple<string, string>>("BookACoachViewModel", "Error");
            base.OnDisappearing();
        }

        private async void Send_Clicked(object sender, EventArgs e)
        {
            // Form validation runs before the loading and online checks.
            if (!await ViewModel.IsFormValid()) return;

            // The IsLoading guard stops a second tap from sending again while a request is in
            // flight; when offline, nothing is sent.
            if (!ViewModel.IsLoading && await App.IsOnline())
            {
                try
                {
                    if (StringHelper.IsEmailValid(ViewModel.Email))
                    {
                        // Set inside the try so the finally block clears it on every path,
                        // including an exception.
                        ViewModel.IsLoading = true;

                        var result = await App.Current.ApiService.Support(new SupportInputModel
                        {
                            Message = ViewModel.Message,
                            EmailAddress = ViewModel.Email,
                            EnquiryTypeCode = ViewModel.Reason.Item1,
                            EnquiryType = ViewModel.Reason.Item2,
                            FirstName = ViewModel.FirstName,
                            LastName = ViewModel.LastName,
                            MobileNumber = ViewModel.MobileNumber,
                            UserId = user?.Id
                        });

                        if (result.Success)
                        {
                            await Modal.SuccessWithClose(AppResources.Success, AppResources.BookingProcessedSuccess, "OK");
                            // Runs only after the success modal's task completes.
                            await Navigation.PopToRootAsync();
                        }
                        else
                        {
                            // Shows only the first server message; with no messages the body is
                            // null.
                            await Modal.MessageWithClose(ErrorResources.Error, result.Messages.FirstOrDefault(), "OK");
                        }
                    }
                    else
                    {
                        await Modal.MessageWithClose( ErrorResources.FormIncomplete, ErrorResources.InvalidEmailAddress, "OK");
                    }
                }
                catch (Exception ex)
                {
                    await App.Current.DisplayErrorMessage(ErrorResources.SendingError,
                        ErrorResources.CannotSentForm, "");
                }
                finally
                {
                    ViewModel.IsLoading = false;
                }
            }
        }

        private void TogglePersonalDetails(object sender, EventArgs e)
        {
            // Toggles between showing and editing the personal details.
            ViewModel.EditPersonalDetails = !ViewModel.EditPersonalDetails;
        }
    }
}
