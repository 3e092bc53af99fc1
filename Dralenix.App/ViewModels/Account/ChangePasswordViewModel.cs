/*
 * Holds the change-password form for a page to bind to: the old, new and confirming passwords plus
 * a flag that masks the entries. Each setter stores its value and then raises that property's
 * change notice. The toggle command only flips the mask flag, and nothing here checks or compares
 * the passwords.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Dralenix.App.ViewModels.Account
{
    /// <summary>
    /// The change-password form.
    /// </summary>
    public class ChangePasswordViewModel : BaseViewModelExtendable
    {
        #region Data Context

        private string _OldPassword;
        private string _NewPassword;
        private string _ConfirmNewPassword;
        /// <summary>
        /// Starts true, so the entries open masked.
        /// </summary>
        private bool _IsPassword = true;

        public string OldPassword
        {
            get => _OldPassword;
            set
            {
                // The field is stored before the notice so that a binding that rereads the
                // property gets the new value.
                _OldPassword = value;
                RaisePropertyChanged(() => OldPassword);
            }
        }

        public string NewPassword
        {
            get => _NewPassword;
            set
            {
                _NewPassword = value;
                RaisePropertyChanged(() => NewPassword);
            }
        }

        public string ConfirmNewPassword
        {
            get => _ConfirmNewPassword;
            set
            {
                _ConfirmNewPassword = value;
                RaisePropertyChanged(() => ConfirmNewPassword);
            }
        }

        /// <summary>
        /// True while the password entries hide their text.
        /// </summary>
        public bool IsPassword
        {
            get => _IsPassword;
            set
            {
                _IsPassword = value;
                RaisePropertyChanged(() => IsPassword);
            }
        }

        #endregion Data Context

        /// <summary>
        /// Shows or hides the passwords.
        /// </summary>
        public ICommand ToggleIsPassword => new Command(() => IsPassword = !IsPassword);
    }
}
