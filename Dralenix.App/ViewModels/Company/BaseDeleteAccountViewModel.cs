using System;
using System.Windows.Input;
using Dralenix.App.Resources;
using Dralenix.App.Services.Models.Api.Request;
using Xamarin.Forms;

namespace Dralenix.App.ViewModels.Company
{
    /// <summary>
    /// The account deletion request: the user's details and the reason sent with it. The app
    /// sends the request in ConfirmDeleteCommandAsync.
    /// </summary>
    public abstract class BaseDeleteAccountViewModel : BaseViewModelExtendable
    {
        protected BaseDeleteAccountViewModel()
        {
            Reason = new Tuple<HelpIssue, string>(HelpIssue.DeleteAccount, AppResources.DeleteAccountTitle);
        }

        #region Data Context

        public string Username { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MobileNumber { get; set; }

        /// <summary>
        /// The enquiry type of the request.
        /// </summary>
        public Tuple<HelpIssue, string> Reason { get; set; }

        #endregion Data Context

        public ICommand ConfirmDeleteCommand => new Command(() => ConfirmDeleteCommandAsync());

        public abstract void ConfirmDeleteCommandAsync();
    }
}
