/*
 * Hosts the departure-time selection screen for a booking, creating a SelectDepartureTimeViewModel
 * as its binding context and starting it in the loading state. One constructor sets up an outbound
 * trip with an optional return, and another sets up a return leg linked to an existing outbound
 * booking summary. On appearing, the page forwards the event to the view model, checks the user's
 * profile, and listens for an extra-capacity success message until it disappears.
 */
using System;
using Dralenix.App.Extensions;
using Dralenix.App.Resources;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.App.Services.Models.ApiV2.Response;
using Dralenix.App.ViewModels.Travel;
using FenleNor.PassengerApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Bookings {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelectDepartureTimeView : ContentPage {
		/// <summary>
		/// Parameterless constructor that fills the view model with placeholder values: the current
		/// time, empty stops and one passenger each way.
		/// </summary>
		public SelectDepartureTimeView () {
			InitializeComponent ();
			BindingContext = new SelectDepartureTimeViewModel(
					null,
					DateTime.Now,
					null,
					null,
					1,
					new BusStopViewModel(),
					new BusStopViewModel(),
					true,
					0,
					null,
					null,
					null,
					1
			) {
				IsLoading = true
			};
		}

		public SelectDepartureTimeView(
			BookingConfigResponseModel config,
			DateTime bookingDate,
			DateTime? returnDate,
			ServiceBaseItem service,
			int passengers,
			BusStopViewModel pickup,
			BusStopViewModel dropoff,
			bool canRequest,
			int hoursBeforeBooking,
			BusStopViewModel rtnPickup,
			BusStopViewModel rtnDropoff,
			ServiceBaseItem rtnService,
			int rtnPassengers
		) {
			InitializeComponent();
			
			// Both dates pass through ToStartOfDay, and the null-conditional call keeps returnDate
			// null when no return trip is given.
			BindingContext = new SelectDepartureTimeViewModel(
					config,
					outboundDate: bookingDate.ToStartOfDay(),
					returnDate: returnDate?.ToStartOfDay(),
					service,
					passengers,
					pickup,
					dropoff,
					canRequest,
					hoursBeforeBooking,
					rtnPickup,
					rtnDropoff,
					rtnService,
					rtnPassengers
			) {
				IsLoading = true,
				TestingEmpty = false
			};
		}

		public SelectDepartureTimeView(
			BookingConfigResponseModel config,
			DateTime returnDate,
			ServiceBaseItem service,
			int passengers,
			BusStopViewModel pickup,
			BusStopViewModel dropoff,
			bool request,
			int hoursBeforeBooking,
			BookingSummaryModel outboundBooking
		) {
			InitializeComponent();

			BindingContext = new SelectDepartureTimeViewModel(
					config,
					outboundBooking,
					returnDate.ToStartOfDay(),
					service,
					passengers,
					pickup,
					dropoff,
					request,
					hoursBeforeBooking
			) {
				IsLoading = true,
				TestingEmpty = false
			};
		}

		protected override async void OnAppearing() {
			((SelectDepartureTimeViewModel)BindingContext).OnAppearing();
			
			base.OnAppearing();

			try {
				// Any exception from the profile check only shows the complete-profile message,
				// and the subscription below still runs.
				await EnsureProfileComponent.Test();
			} catch (Exception) {
				await App.Current.DisplayErrorMessage(ErrorResources.CompleteProfileTitle, ErrorResources.CompleteProfile, "");
			}
			
			// The subscriber key and message name must match the Unsubscribe call in
			// OnDisappearing, otherwise this handler would stay registered after the page is gone.
			MessagingCenter.Subscribe<string>(nameof(SelectDepartureTimeViewModel), "ExtraCapacityRequestSuccess", async (sender) => {
				await Modal.SuccessWithClose(AppResources.ThankYouTitle, AppResources.RegisterExtraCapacitySuccess, "OK");
			});
		}

		protected override void OnDisappearing() {
			MessagingCenter.Unsubscribe<string>(nameof(SelectDepartureTimeViewModel), "ExtraCapacityRequestSuccess");
			
			base.OnDisappearing();
		}

		private void ToolbarItem_Clicked(object sender, EventArgs e) {
			// Focusing the picker lets the toolbar button open its selection list.
			PickerMe.Focus();
		}
	}
}
