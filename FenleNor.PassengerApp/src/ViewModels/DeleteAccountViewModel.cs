/*
 * Sends an account deletion request to the support API as an enquiry built from the signed-in
 * user's stored details. The constructor copies the user's fields into the inherited properties
 * and builds Req once. ConfirmDeleteCommandAsync later posts that same object and reports the
 * outcome to the view through MessagingCenter messages sent under the class name.
 */
using System;
using System.Linq;
using Dralenix.App.Resources;
using Dralenix.App.ViewModels.Company;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.ViewModels
{
    public class DeleteAccountViewModel : BaseDeleteAccountViewModel
    {
        public DeleteAccountViewModel()
        {
            var user = App.Current.SettingsService.User;

            // With no stored user the constructor stops here, so the profile properties and Req
            // stay unset.
            if (user == null)
                return;

            Username = user.Username;
            Email = user.Email;
            FirstName = user.FirstName;
            LastName = user.LastName;
            MobileNumber = user.PhoneNumber?.Number;

            // Req takes copies of the values at this point, so later edits to Email or the other
            // properties do not reach the request.
            Req = new Dralenix.App.Services.Models.Api.Request.SupportInputModel
            {
                EmailAddress = Email,
                EnquiryTypeCode = Reason.Item1,
                EnquiryType = Reason.Item2,
                FirstName = FirstName,
                LastName = LastName,
                MobileNumber = MobileNumber,
                UserId = user.Id,
                Message = AppResources.DeleteAccountEmailMessage
            };
        }

        public Dralenix.App.Services.Models.Api.Request.SupportInputModel Req { get; }

        public override async void ConfirmDeleteCommandAsync()
        {
            // The IsLoading check blocks a second send while one is in flight; when offline the
            // method returns silently, before IsLoading is touched.
            if (IsLoading || !await App.IsOnline())
                return;

            try
            {
                IsLoading = true;

                var result = await App.Current.ApiService.Support(Req);

                if (result.Success)
                {
                    // Subscribers must use the same String sender type and tuple argument type to
                    // receive this. The tuple carries a title, a message and an action that pops
                    // the current page.
                    MessagingCenter.Send<String, Tuple<String, String, Action>>
                        (nameof(DeleteAccountViewModel), "Success"
                        , new Tuple<String, String, Action>(AppResources.Success,
                            AppResources.AccountDeletionRequestSuccess, async () => await App.Current.NavigationService.PopAsync()));
                    return;
                }
                // Takes the first server message, which is null when the list is empty.
                MessagingCenter.Send<String, Tuple<String, String>>(nameof(DeleteAccountViewModel), "Error"
                    , new Tuple<String, String>(ErrorResources.Error, result.Messages.FirstOrDefault()));
            }
            catch (Exception e)
            {
                await App.Current.DisplayErrorMessage(ErrorResources.SendingError,
                    ErrorResources.CannotSentForm, "");
            }
            finally
            {
                // This also runs after the success return, so the flag is cleared on every path
                // through the try.
                IsLoading = false;
            }
        }
    }
}
