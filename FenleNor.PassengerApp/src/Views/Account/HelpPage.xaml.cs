/*
 * Shows a support form, fills it with the stored user's details, checks it, and sends it to the
 * support API. All form state lives in the view model held as BindingContext. Both constructors
 * build that model from the same user snapshot, and a successful send rebuilds it through
 * ResetForm. A send only starts when nothing is in progress and the app is online.
 */
using Dralenix.App;
using Dralenix.App.Behaviors;
using Dralenix.App.Controls;
using Dralenix.App.Resources;
using Dralenix.App.Services.Helpers;
using Dralenix.App.Services.Models.Api.Request;
using Dralenix.App.ViewModels.Company;
using FFImageLoading;
using FFImageLoading.Forms;
using FenleNor.PassengerApp.Views.Company;
using FenleNor.PassengerApp.Views.Components;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Account {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HelpPage : CustomTabbedPage {
		/// <summary>
		/// The cast runs on every access, so it always returns whichever model ResetForm last
		/// assigned.
		/// </summary>
		HelpViewModel ViewModel {
			get => (HelpViewModel) BindingContext;
		}

		/// <summary>
		/// Read once per constructor; null marks a logged-out visitor and leaves every prefilled
		/// field empty.
		/// </summary>
		Dralenix.App.Services.Models.ApiV2.UserModel user;

		public HelpPage() {
			InitializeComponent ();
			user = App.Current.SettingsService.User;
			ResetForm();
		}

		/// <summary>
		/// Replaces the whole model, dropping any typed message and reason, and uses the
		/// parameterless constructor instead of the reason overload.
		/// </summary>
		void ResetForm() {
			BindingContext = new HelpViewModel {
				IsLoggedOut = user == null,
				Username = ((Dralenix.App.Services.Models.ApiV2.UsernameModel)user)?.Username,
				Email = user?.Email,
				FirstName = user?.FirstName,
				LastName = user?.LastName,
				MobileNumber = user?.PhoneNumber.Number,
				Company = App.Current.CompanyConfiguration.Company,
			};
		}

		/// <summary>
		/// The message defaults to empty, so the required-message check fails until the user types
		/// one.
		/// </summary>
		public HelpPage(HelpIssue reason, string message = "") {
			InitializeComponent();
			user = App.Current.SettingsService.User;
			BindingContext = new HelpViewModel(reason) {
				IsLoggedOut = user == null,
				Username = ((Dralenix.App.Services.Models.ApiV2.UsernameModel)user)?.Username,
				Email = user?.Email,
				FirstName = user?.FirstName,
				LastName = user?.LastName,
				MobileNumber = user?.PhoneNumber.Number,
				Company = App.Current.CompanyConfiguration.Company,
				Message = message,
			};
		}

		/// <summary>
		/// Runs on every tab switch and expects each child page to name two menus, "Menu" and
		/// "Menu2".
		/// </summary>
		protected override void OnCurrentPageChanged()
        {
			((MenuComponent)CurrentPage.FindByName("Menu")).HighlightMenu("support");
			((MenuComponent)CurrentPage.FindByName("Menu2")).HighlightMenu("support");
			base.OnCurrentPageChanged();
        }

		async void Send_Clicked(object sender, EventArgs e) {
			// IsBusy stops a second tap from sending twice while the request is awaited; when
			// offline the tap does nothing.
			if (!ViewModel.IsBusy && await App.IsOnline()) {
				try {
					// The mobile number is the only optional field.
					if (!string.IsNullOrEmpty(ViewModel.Email) && ViewModel.Reason != null &&
						!string.IsNullOrEmpty(ViewModel.FirstName) && !string.IsNullOrEmpty(ViewModel.LastName) &&
						!string.IsNullOrEmpty(ViewModel.Message)) {
						if (StringHelper.IsEmailValid(ViewModel.Email)) {
							ViewModel.IsBusy = true;
							var response = await App.Current.ApiService.Support(new SupportInputModel() {
								Message = ViewModel.Message,
								EmailAddress = ViewModel.Email,
								EnquiryTypeCode = ViewModel.Reason.Item1,
								EnquiryType = ViewModel.Reason.Item2,
								FirstName = ViewModel.FirstName,
								LastName = ViewModel.LastName,
								MobileNumber = ViewModel.MobileNumber,
								UserId = user?.Id,
							});

							if (response.Success) {
								await Navigation.PushModalAsync(new MessageModal());
								ResetForm();
							}
							else {
								await App.Current.DisplayErrorMessage(ErrorResources.SendingError, ErrorResources.CannotSentForm, "");
							}
						}
						else {
							await App.Current.DisplayErrorMessage(ErrorResources.FormIncomplete, ErrorResources.InvalidEmailAddress, "");
						}
					}
					else {
						await App.Current.DisplayErrorMessage(ErrorResources.FormIncomplete, ErrorResources.PleaseFillOutForm, "");
					}
				}
				catch (Exception ex) {
					await App.Current.HandleWebException(ex, ErrorResources.CannotLogSupportRequest, ErrorResources.Support);
				}
				// Sits outside the try, so it clears after success, an error message or an
				// exception.
				ViewModel.IsBusy = false;
			}
		}
	}
}
