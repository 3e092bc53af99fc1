/*
 * Holds the login code step's state. Code and HasResent notify bindings when set, while Username
 * is a plain property that raises no change event.
 */
using Dralenix.App.ViewModels;

namespace FenleNor.PassengerApp.ViewModels
{
    public class LoginCodeViewModel : BaseViewModelExtendable
    {
        string code;
        bool _HasResent;
        public string Username { get; set; }

        public string Code
        {
            get => code;
            set
            {
                code = value;
                RaisePropertyChanged(() => Code);
            }
        }

        public bool HasResent
        {
            get => _HasResent;
            set
            {
                _HasResent = value; RaisePropertyChanged(() => HasResent);
            }
        }
    }
}
