/*
 * Holds the account creation fields as bindable properties. Each setter stores the value and
 * raises PropertyChanged for that property without checking it. RegisterPageUserPass checks every
 * field when Register is tapped: it needs names, e-mail and password, a valid e-mail, matching
 * passwords and the terms switch turned on.
 */
using Dralenix.App.ViewModels;

namespace FenleNor.PassengerApp.ViewModels
{
    /// <summary>
    /// Holds the account creation form: name, e-mail, password twice and the terms switch.
    /// </summary>
    public class RegisterUserPassViewModel : BaseViewModelExtendable
    {
        #region Properties

        string _FirstName;
        string _LastName;
        string _Email;
        string _Password;
        /// <summary>
        /// Only compared with Password on the page. It is not part of the registration request.
        /// </summary>
        string _ConfirmPassword;
        /// <summary>
        /// Must be true before the page sends the request, and its value is sent as the request's
        /// Terms.
        /// </summary>
        bool _Terms;

        public string FirstName
        {
            get => _FirstName;
            set
            {
                _FirstName = value;
                RaisePropertyChanged(() => FirstName);
            }
        }

        public string LastName
        {
            get => _LastName;
            set
            {
                _LastName = value;
                RaisePropertyChanged(() => LastName);
            }
        }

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

        public string ConfirmPassword
        {
            get => _ConfirmPassword;
            set
            {
                _ConfirmPassword = value;
                RaisePropertyChanged(() => ConfirmPassword);
            }
        }

        public bool Terms
        {
            get => _Terms;
            set
            {
                _Terms = value;
                RaisePropertyChanged(() => Terms);
            }
        }

        #endregion
    }
}
