/*
 * Sends a password-reset request for the email typed into the page, then returns to the navigation
 * root. The click handler checks the address and connectivity, sets the loading flag around the
 * request, and hands off to DismissModal, which shows a confirmation and pops the stack.
 */
using System;
using Xamarin.Forms;
using Dralenix.App.Resources;
using Dralenix.App.ViewModels.Account;
using Xamarin.Forms.Xaml;
using static FenleNor.PassengerApp.Services.AuthenticationManager;
using Dralenix.App.Services.Helpers;

namespace FenleNor.PassengerApp.Views.Account
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ForgotPasswordPage : ContentPage
	{
		private ForgotPasswordViewModel ViewModel => (ForgotPasswordViewModel)BindingContext;

		public ForgotPasswordPage ()
		{
			// The view model is assigned before InitializeComponent so the XAML bindings resolve
			// against it.
			var bindingContext = new ForgotPasswordViewModel();
			this.BindingContext = bindingContext;

			this.InitializeComponent ();
		}

		private async void Button_Clicked(object sender, EventArgs e)
		{
			// Empty or malformed addresses, and an offline device below, end the handler with no
			// feedback.
			if (!string.IsNullOrEmpty(ViewModel.Username) && StringHelper.IsEmailValid(ViewModel.Username))
			{
                if(await App.IsOnline())
                {
                    ViewModel.IsLoading = true;

                    try
                    {
                        await App.Current.AuthenticationManager.ForgotPassword(new ForgotPasswordInputModel
                        {
                            Email = ViewModel.Username,
                            RedirectUrl = App.Current.CompanyConfiguration.Urls.DralenixBase + "/app/reset-password"
                        });
                        this.DismissModal();
                    }
                    catch (Exception)
					{
						// A failed request shows the same confirmation as success, so the user
						// sees identical feedback either way.
						this.DismissModal();
                    }
					finally
					{
						ViewModel.IsLoading = false;
					}
				}
			}
		}

        private void DismissModal()
        {
            // The dialog and navigation are run on the main thread, and PopToRootAsync starts only
            // after the message task completes.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await App.Current.DisplayErrorMessage(ErrorResources.PasswordSentTitle, string.Format(ErrorResources.PasswordSentToEmail, this.ViewModel.Username), AppResources.OK);
                await Navigation.PopToRootAsync();
            });
        }
    }
}
