/*
 * Holds the e-mail and password typed into the sign-in form. Each setter stores the value and
 * raises PropertyChanged so the form's bindings update. LoginPageUserPass reads both fields when
 * Login is tapped.
 */
using Dralenix.App.ViewModels;

namespace FenleNor.PassengerApp.ViewModels
{
    /// <summary>
    /// Holds the e-mail and password sign-in form.
    /// </summary>
    public class LoginUserPassViewModel : BaseViewModelExtendable
    {
        #region Properties

        string _Email;
        string _Password;

        public string Email
        {
            get => _Email;
            set
            {
                _Email = value;
                RaisePropertyChanged(() => Email);
            }
        }

        public string Password
        {
            get => _Password;
            set
            {
                _Password = value;
                RaisePropertyChanged(() => Password);
            }
        }

        #endregion
    }
}
