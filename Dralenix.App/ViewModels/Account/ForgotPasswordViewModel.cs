namespace Dralenix.App.ViewModels.Account
{
    /// <summary>
    /// The forgotten-password form: the e-mail address the reset is sent to.
    /// </summary>
    public class ForgotPasswordViewModel : BaseViewModelExtendable
    {
        #region Data Context

        private string _Username;

        public string Username
        {
            get => _Username;
            set
            {
                _Username = value;
                RaisePropertyChanged(() => Username);
            }
        }

        #endregion Data Context
    }
}
