/*
 * Shows a booking form whose view model is set before InitializeComponent, so bindings attach to
 * it. Startup then authenticates and loads the booking configuration. After that, it may tell the
 * user to get a ticket and open the tickets page. While the page is visible, it shows messages
 * from the view model as modal dialogs.
 */
using FenleNor.PassengerApp.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dralenix.App.Services.Models.ApiV2.Response;
using Dralenix.App.Services.Models.Api.Response;
using Dralenix.App.Resources;

namespace FenleNor.PassengerApp.Views.Bookings {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CreateBookingPage : ContentPage {
		/// <summary>
		/// Reads the current BindingContext on every access, so after ResetClicked it returns the
		/// replacement view model.
		/// </summary>
		CreateBookingViewModel ViewModel => (CreateBookingViewModel)BindingContext;
		public CreateBookingPage() {
			BindingContext = new CreateBookingViewModel { IsLoading = false };
			InitializeComponent();
			StartUp();
		}

		public CreateBookingPage(string serviceIdentifier) {
			BindingContext = new CreateBookingViewModel { InitialServiceIdentifier = serviceIdentifier, IsLoading = false };
			InitializeComponent();
			StartUp();
		}

		/// <summary>
		/// Runs unawaited from the constructors; CheckTickets starts only after GetConfig finishes,
		/// because it reads Config.
		/// </summary>
		async void StartUp() {
			await GetConfig();
			CheckTickets();
		}

		protected override async void OnAppearing() {
			base.OnAppearing();
			// The string is only the subscriber key; OnDisappearing removes the subscriptions with
			// the same key and message names, so each appearance subscribes again without
			// duplicates.
			MessagingCenter.Subscribe<string, string>("CreateBookingViewModel", "OutsideBookingWindow", async (sender, message) => {
				await Modal.MessageWithClose(Dralenix.App.Resources.AppResources.BookingInformationTitle, message, "OK");
			});

			MessagingCenter.Subscribe<string>("CreateBookingViewModel", "NoReturnJourney", async (sender) => {
				await Modal.MessageWithClose(Dralenix.App.Resources.ErrorResources.ReturnJourney, Dralenix.App.Resources.ErrorResources.CannotFindReturnJourney, "OK");
			});
		}

		protected override void OnDisappearing() {
			MessagingCenter.Unsubscribe<string, string>("CreateBookingViewModel", "OutsideBookingWindow");
			MessagingCenter.Unsubscribe<string>("CreateBookingViewModel", "NoReturnJourney");
			base.OnDisappearing();
		}

		/// <summary>
		/// On any failure the error is reported and the page pops itself off the navigation stack.
		/// </summary>
		async Task GetConfig() {
			try {
				await App.Current.AuthenticationManager.EnsureAuthenticated(true);
				ViewModel.Config = await App.Current.DataManagementService.GetBookingConfig();

			} catch (Exception e) {
				await App.Current.HandleWebException(e, Dralenix.App.Resources.ErrorResources.ErrorGettingSettings, Dralenix.App.Resources.ErrorResources.ErrorGettingSettingsTitle);
				await Navigation.PopAsync();
			}
		}


		async void CheckTickets() {
			try {
				// The ticket prompt applies only when tickets are enforced and are not handled
				// later in the booking flow.
				if (!ViewModel.Config.EnforceTicket) {
					return;
				}

				if (ViewModel.Config.TicketsDuringFlow) {
					return;
				}

				var ticketResponse = await App.Current.DataManagementService.GetMyTickets();
				if (ticketResponse.Success) {
					// Prompts when no ticket is unfinished, e.g. every ticket is Finished or the
					// list is empty.
					if (!ticketResponse.Result.Tickets.Any(x => x.Status != TicketStatus.Finished)) {
						try {
							// The same flag picks claim or purchase wording for title, message and
							// button.
							var title = App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.HasOnlyFrequameNoDefault ? Dralenix.App.Resources.AppResources.MustClaimTicketTitle.ToUpper() : Dralenix.App.Resources.AppResources.MustPurchaseTicketTitle.ToUpper();
							var message = App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.HasOnlyFrequameNoDefault ? Dralenix.App.Resources.AppResources.MustClaimTicket.ToUpper() : Dralenix.App.Resources.AppResources.MustPurchaseTicket.ToUpper();
							var actionTitle = App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.HasOnlyFrequameNoDefault ? Dralenix.App.Resources.AppResources.ClaimTickets.ToUpper() : Dralenix.App.Resources.AppResources.BuyTickets.ToUpper();
							await Modal.Confirm(
							   title,
							   message,
							   actionTitle,
							   Dralenix.App.Resources.AppResources.OK,
							   null,
							   "fas exclamation-triangle"
							);

							// The Confirm result is not read, so the tickets page opens after the
							// dialog closes, whichever button was chosen.
							await App.Current.MainPage.Navigation.PushAsync(new Tickets.TicketsPage());
						} catch (Exception) {
							return;
						}
					}
				}
			} catch (Exception) {

			}
		}


		void ToggleReturn(object sender, ToggledEventArgs e) {
			ViewModel.ReturnHasBeenToggled();
		}

		void ResetClicked(object sender, EventArgs e) {
			// Reset swaps in a new view model without the initial service; the Config is kept.
			BindingContext = new CreateBookingViewModel { Config = ViewModel.Config };
		}
	}
}
