using Dralenix.App.Resources;
using Dralenix.App.Services.Helpers;
using Dralenix.App.Services.Models.ApiV2;

namespace Dralenix.App.ViewModels.Account
{
    /// <summary>
    /// The user's details as edited on the details pages and the profile overlay.
    /// </summary>
    public class RegisterViewModel : BaseViewModelExtendable
    {
        /// <summary>
        /// Copies the user's details. isSaved marks details just saved; appHasProfileImage shows
        /// the profile image. isPhoneNumberReadonly and isEditing are the read-only page's
        /// switches: the page shows the details as they are.
        /// </summary>
        public RegisterViewModel(UserModel user, bool isSaved = false, bool appHasProfileImage = true, bool isPhoneNumberReadonly = false, bool isEditing = false)
        {
            IsSaved = isSaved;
            ShowProfileImage = appHasProfileImage;

            if (user != null)
            {
                Username = user.Username;
                Firstname = user.FirstName;
                Lastname = user.LastName;
                EmailAddress = user.Email;
                Image = string.IsNullOrEmpty(user.Image) ? null : ImagePathHelper.WebImage(user.Image);
            }
        }

        #region Data Context

        private string _Username;
        private string _Firstname;
        private string _Lastname;
        private string _EmailAddress;
        private string _Image;
        private bool _IsSaved;
        private bool _ShowConfirmImage;
        private bool _ShowProfileImage;

        public string Username
        {
            get => _Username;
            set
            {
                _Username = value;
                RaisePropertyChanged(() => Username);
            }
        }

        public string Firstname
        {
            get => _Firstname;
            set
            {
                _Firstname = value;
                RaisePropertyChanged(() => Firstname);
                RaisePropertyChanged(() => HasBasicTextInfo);
            }
        }

        public string Lastname
        {
            get => _Lastname;
            set
            {
                _Lastname = value;
                RaisePropertyChanged(() => Lastname);
                RaisePropertyChanged(() => HasBasicTextInfo);
            }
        }

        public string EmailAddress
        {
            get => _EmailAddress;
            set
            {
                _EmailAddress = value;
                RaisePropertyChanged(() => EmailAddress);
                RaisePropertyChanged(() => HasBasicTextInfo);
            }
        }

        /// <summary>
        /// The profile image address; null when the user has none.
        /// </summary>
        public string Image
        {
            get => _Image;
            set
            {
                _Image = value;
                RaisePropertyChanged(() => Image);
                RaisePropertyChanged(() => HasImage);
            }
        }

        public bool HasImage => !string.IsNullOrEmpty(_Image);

        /// <summary>
        /// True when first name, last name and e-mail address are all filled in.
        /// </summary>
        public bool HasBasicTextInfo => !string.IsNullOrWhiteSpace(_Firstname) && !string.IsNullOrWhiteSpace(_Lastname) && !string.IsNullOrWhiteSpace(_EmailAddress);

        public bool IsSaved
        {
            get => _IsSaved;
            set
            {
                _IsSaved = value;
                RaisePropertyChanged(() => IsSaved);
            }
        }

        /// <summary>
        /// True while a picked photo waits for the user to confirm it.
        /// </summary>
        public bool ShowConfirmImage
        {
            get => _ShowConfirmImage;
            set
            {
                _ShowConfirmImage = value;
                RaisePropertyChanged(() => ShowConfirmImage);
            }
        }

        public bool ShowProfileImage
        {
            get => _ShowProfileImage;
            set
            {
                _ShowProfileImage = value;
                RaisePropertyChanged(() => ShowProfileImage);
            }
        }

        #endregion Data Context

        /// <summary>
        /// True when the details can be sent: names given and a valid e-mail address. Otherwise
        /// message gets the reason to show.
        /// </summary>
        public bool CanUpdateV2(ref string message)
        {
            if (string.IsNullOrWhiteSpace(Firstname) || string.IsNullOrWhiteSpace(Lastname) || string.IsNullOrWhiteSpace(EmailAddress))
            {
                message = ErrorResources.PleaseCompleteForm;
                return false;
            }

            if (!StringHelper.IsEmailValid(EmailAddress))
            {
                message = ErrorResources.InvalidEmailAddress;
                return false;
            }

            return true;
        }
    }
}
