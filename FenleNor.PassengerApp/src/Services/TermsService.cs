/*
 * Checks and records the user's agreement to the terms. CheckAsync fetches the terms status once
 * the user is authenticated and pushes ConfirmTermsPage modally when the status is not agreed,
 * sending any exception to the app's web error handler. AgreeToTermsAsync saves agreement through
 * the API with the current access token.
 */
using Dralenix.App.Services.Models.ApiV2;
using FenleNor.PassengerApp.Views.Account;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.Services
{
	public class TermsService
	{
		public TermsService()
		{
		}

		public static async Task CheckAsync()
		{
			try
			{
				if(await App.Current.AuthenticationManager.EnsureAuthenticated(false))
				{
					var status = await App.Current.DataManagementService.GetTermsStatus();
					if (status.Agreed)
					{
						return;
					}
					await App.Current.MainPage.Navigation.PushModalAsync(new ConfirmTermsPage());
				}
			}
			catch (Exception ex)
			{
				await App.Current.HandleWebException(ex, ex.Message, Dralenix.App.Resources.ErrorResources.GenericIssueWithRequest);
			}
		}

		internal static async Task AgreeToTermsAsync()
		{
			if (await App.Current.AuthenticationManager.EnsureAuthenticated(true))
			{
				await App.Current.TelraVoApiService.SaveTermsStatus(App.Current.SettingsService.AuthAccessToken);
				// Set only after the API call returns, so a failed save leaves no local record;
				// exceptions here reach the caller.
				App.Current.SettingsService.SavedTermsStatus = new TermsStatusResponse { Agreed = true, Date = DateTime.Now };
			}
		}
	}
}
