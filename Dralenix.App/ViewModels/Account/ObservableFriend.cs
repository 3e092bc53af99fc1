/*
 * Holds the add-friend form's first name, last name and e-mail address. Each setter raises its own
 * change notice and then one for IsValid, so the OK button's enabled state follows every
 * keystroke. ToFriend turns the entries into a Friend with surrounding spaces trimmed and leaves
 * the id, phone and image fields unset.
 */
using Dralenix.App.Services.Helpers;

namespace Dralenix.App.ViewModels.Account
{
    /// <summary>
    /// The add-friend form; IsValid enables its OK button.
    /// </summary>
    public class ObservableFriend : ExtendedBindableObject
    {
        #region Data Context

        private string _FirstName;
        private string _LastName;
        private string _EmailAddress;

        public string FirstName
        {
            get => _FirstName;
            set
            {
                _FirstName = value;
                RaisePropertyChanged(() => FirstName);
                // IsValid is computed, not stored, so it must be re-announced whenever an input it
                // reads changes.
                RaisePropertyChanged(() => IsValid);
            }
        }

        public string LastName
        {
            get => _LastName;
            set
            {
                _LastName = value;
                RaisePropertyChanged(() => LastName);
                RaisePropertyChanged(() => IsValid);
            }
        }

        public string EmailAddress
        {
            get => _EmailAddress;
            set
            {
                _EmailAddress = value;
                RaisePropertyChanged(() => EmailAddress);
                RaisePropertyChanged(() => IsValid);
            }
        }

        /// <summary>
        /// True when both names are given and the e-mail address is valid.
        /// </summary>
        public bool IsValid => !string.IsNullOrWhiteSpace(_FirstName)
            && !string.IsNullOrWhiteSpace(_LastName)
            && !string.IsNullOrWhiteSpace(_EmailAddress)
            && StringHelper.IsEmailValid(_EmailAddress);

        #endregion Data Context

        public Friend ToFriend()
        {
            // Null entries stay null rather than throwing, so this runs even when IsValid is
            // false; " Ann " becomes "Ann".
            return new Friend
            {
                FirstName = FirstName?.Trim(),
                LastName = LastName?.Trim(),
                EmailAddress = EmailAddress?.Trim()
            };
        }
    }
}
