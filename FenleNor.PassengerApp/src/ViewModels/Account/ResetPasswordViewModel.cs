/*
 * Backs the reset-password screen. It keeps the reset token and user id given at construction and
 * binds the two password fields. NextCommand sends the reset through the authentication manager
 * and goes to the login page when it succeeds. IsLoading blocks repeated submits while a request
 * runs, and failures go through the app's web error handler.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Dralenix.App.Resources;
using Dralenix.App.ViewModels;
using Dralenix.App.Views.Account;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.ViewModels.Account
{
    public class ResetPasswordViewModel : BaseViewModelExtendable
    {
        private readonly string token;
        public ResetPasswordViewModel(string token, string userId)
        {
            UserId = userId;
            this.token = token;
        }

        /// <summary>
        /// A new Command is built on each read of this property; each one just awaits
        /// NextCommandAsync.
        /// </summary>
        public ICommand NextCommand => new Command(async () =>
        {
            await NextCommandAsync();
        });

        async Task NextCommandAsync()
        {
            if (!IsLoading)
            {

                // When offline nothing is sent, and only the IsLoading reset below runs.
                if (await App.IsOnline())
                {
                    IsLoading = true;
                    try
                    {
                        // Ordinal, case-sensitive comparison; on a mismatch the method returns
                        // without showing any message.
                        if (!confirmPassword.Equals(password))
                        {
                            IsLoading = false;
                            return;
                        }
                        // A false result is reported below as a failed change and stops the move
                        // to the login page.
                        if (!await App.Current.AuthenticationManager.ResetPasswordAsync(token, UserId, Password))
                            throw new InvalidOperationException();
                        await App.Current.NavigationService.GoToLoginPage();
                    }
                    catch (Exception ex)
                    {
                        await App.Current.HandleWebException(ex, ErrorResources.PasswordNotChangedMessage, ErrorResources.PasswordTitle);
                    }
                }
                // Runs after success, failure, mismatch and offline alike, so the command can be
                // used again.
                IsLoading = false;
            }

        }

        public string UserId { get; set; }


        string password;
        public string Password
        {
            get => password;
            set
            {
                password = value;
                RaisePropertyChanged(() => Password);
            }
        }

        string confirmPassword;
        public string ConfirmPassword
        {
            get => confirmPassword;
            set
            {
                confirmPassword = value;
                RaisePropertyChanged(() => ConfirmPassword);
            }
        }

        /// <summary>
        /// Starts true; ToggleIsPassword flips it on each invocation.
        /// </summary>
        bool _IsPassword = true;
        public bool IsPassword
        {
            get => _IsPassword;
            set
            {
                _IsPassword = value;
                RaisePropertyChanged(() => IsPassword);
            }
        }
        public ICommand ToggleIsPassword => new Command(() =>
        {
            IsPassword = !IsPassword;
        });
    }
}
