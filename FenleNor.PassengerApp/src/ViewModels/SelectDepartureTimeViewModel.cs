/*
 * Runs the departure-time screen for one leg of a booking, either outbound or return. A non-null
 * OutboundBooking marks the return leg, and it is set only by the second constructor. Setting Date
 * starts the chain: the title is updated, then SetBookingTimes fetches the line's times, filters
 * them and fills Items, and then the request-now button is checked again. Picking a time either
 * registers interest in extra capacity when no seats remain, or confirms. Confirming builds a
 * BookingSummaryModel and pushes the return-time screen, ticket selection or the summary page.
 */
using Dralenix.App;
using Dralenix.App.ViewModels.Travel;
using Dralenix.App.Extensions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Dralenix.App.ViewModels;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.App.Services.Models.Api.Request;

using Dralenix.App.Services.Models.ApiV2.Response;
using Dralenix.App.Services.Models.ApiV2.Request;

using Dralenix.App.Resources;

namespace FenleNor.PassengerApp.ViewModels
{
	public class SelectDepartureTimeViewModel : BaseViewModelExtendable
	{
		/// <summary>
		/// Read from company configuration on every access; it decides whether a full departure
		/// sends an extra-capacity request.
		/// </summary>
		public bool HasRegisterExtraCapacity => App.Current.CompanyConfiguration.AppConfiguration.TelraVoPassenger.HasRegisterExtraCapacity;
		public BookingConfigResponseModel Config { get; set; }


		DateTime date;
		/// <summary>
		/// The title and load calls are not awaited, so times load in the background. The button
		/// check here still sees the old Items, which is why SetBookingTimes runs it again.
		/// </summary>
		public DateTime Date
		{
			get => date;
			set
			{
				date = value;
				SetTitleBasedOnDate(date);
				CheckIfCanBookOnRequestButton(date);
				RaisePropertyChanged(() => Date);
			}
		}

		DateTime? _ReturnDate;
		public DateTime? ReturnDate
		{
			get => _ReturnDate;
			set
			{
				_ReturnDate = value;
				RaisePropertyChanged(() => ReturnDate);
			}
		}

		/// <summary>
		/// Null on the outbound screen. It decides the Direction and which pages follow
		/// confirmation.
		/// </summary>
		public BookingSummaryModel OutboundBooking { get; private set; }
		/// <summary>
		/// Kept so the return-time screen gets the same booking notice.
		/// </summary>
		public int HoursBeforeBooking { get; private set; }

		public DateTime MinimumDate { get; set; }
		public DateTime MaximumDate { get; set; }

		/// <summary>
		/// When set, OnAppearing replaces Items with an empty list.
		/// </summary>
		public bool TestingEmpty { get; set; }


		BusStopViewModel _Start;
		public BusStopViewModel Start
		{
			get => _Start;
			set { _Start = value; RaisePropertyChanged(() => Start); }
		}

		BusStopViewModel _End;
		public BusStopViewModel End
		{
			get => _End;
			set { _End = value; RaisePropertyChanged(() => End); }
		}
	
		public ServiceBaseItem Service { get; set; }
		public ServiceBaseItem RtnService { get; set; }

		public int Passengers { get; set; }
		public int RtnPassengers { get; set; }

		/// <summary>
		/// Set only by the outbound constructor; null on the return screen.
		/// </summary>
		public BusStopViewModel RtnPickup { get; }
		public BusStopViewModel RtnDropoff { get; }

		BusStopViewModel _RtnStart;
		public BusStopViewModel RtnStart
		{
			get => _RtnStart;
			set { _RtnStart = value; RaisePropertyChanged(() => RtnStart); }
		}

		BusStopViewModel _RtnEnd;
		public BusStopViewModel RtnEnd
		{
			get => _RtnEnd;
			set { _RtnEnd = value; RaisePropertyChanged(() => RtnEnd); }
		}

		ObservableCollection<SelectDepartureTimeModel> _Items;
		public ObservableCollection<SelectDepartureTimeModel> Items
		{
			get => _Items;
			set
			{
				_Items = value;
				RaisePropertyChanged(() => Items);
			}
		}

	
		/// <summary>
		/// Set by SetRequestToday; only departures strictly later than this appear in Items.
		/// </summary>
		public DateTime _EarliestBookableTime { get; set; }

		/// <summary>
		/// Whether request-now is allowed at all; the button can only show when this is true.
		/// </summary>
		bool _canRequest;
		bool _RequestNow;
		public bool ShowRequestNowButton
		{
			get => _RequestNow;
			set
			{
				_RequestNow = value;
				RaisePropertyChanged(() => ShowRequestNowButton);
			}
		}

		SelectDepartureTimeModel _SelectedTime;
		public SelectDepartureTimeModel SelectedTime
		{
			get => _SelectedTime;
			set {
				_SelectedTime = value;
				RaisePropertyChanged(() => SelectedTime);
			}
		}

		/// <summary>
		/// Each read builds a new Command instance.
		/// </summary>
		public ICommand SelectTimeCommand => new Command<SelectDepartureTimeModel>(async (time) => { await SelectTimeCommandAsync(time); });
		public ICommand RequestNowCommand => new Command(async () => {  await ConfirmCommandAsync(true); });
		public ICommand ConfirmCommand => new Command(async () => {  await ConfirmCommandAsync(); });
		public ICommand ReturnToStartCommand => new Command(async () => { await ReturnToStartCommandAsync(); });


		async Task ReturnToStartCommandAsync()
		{
			await App.Current.NavigationService.ReturnToPage(typeof(Views.Bookings.CreateBookingPage));
		}
		
		/// <summary>
		/// Outbound constructor. The return-leg stops, service and passenger count are kept only to
		/// build the return screen after a time is picked, which gets the same HoursBeforeBooking.
		/// </summary>
		public SelectDepartureTimeViewModel(
			BookingConfigResponseModel config, 
			DateTime outboundDate,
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
			int rtnPassengers)
		{
			Config = config;

			// This must run before Date is assigned, because the Date setter starts loading times,
			// which filters by _EarliestBookableTime.
			SetRequestToday(outboundDate, canRequest, hoursBeforeBooking);

			HoursBeforeBooking = hoursBeforeBooking;

			// The picker cannot go earlier than the requested day and allows up to three months
			// from now.
			MinimumDate = outboundDate;
			MaximumDate = DateTime.Now.AddMonths(3);

			// Start, End and Service must be set before Date, because the load started by the Date
			// setter reads them.
			Start = pickup;
			End = dropoff;
			Service = service;
			Passengers = passengers;

			RtnService = rtnService;
			RtnPassengers = rtnPassengers;

			RtnPickup = rtnPickup;
			RtnDropoff = rtnDropoff;

			Date = outboundDate;
			ReturnDate = returnDate;
		}

		/// <summary>
		/// Return-leg constructor: it takes the finished outbound leg instead of return-leg stops,
		/// and the stops passed are those of the return journey.
		/// </summary>
		public SelectDepartureTimeViewModel(
			BookingConfigResponseModel config,
			BookingSummaryModel outboundBooking,
			DateTime returnDate,
			ServiceBaseItem service,
			int passengers,
			BusStopViewModel pickup,
			BusStopViewModel dropoff,
			bool canRequest,
			int hoursBeforeBooking)
		{
			Config = config;

			SetRequestToday(returnDate, canRequest, hoursBeforeBooking);

			HoursBeforeBooking = hoursBeforeBooking;


			MinimumDate = returnDate;
			MaximumDate = DateTime.Now.AddMonths(3);

			Start = pickup;
			End = dropoff;
			Service = service;
			Passengers = passengers;

			// Date and ReturnDate both get returnDate, so SetBookingTimes queries the return day
			// whichever of the two it reads.
			Date = returnDate;
			ReturnDate = returnDate;
			OutboundBooking = outboundBooking;
		}


		/// <summary>
		/// Acts only while IsLoading is set, then clears it.
		/// </summary>
		public override async void OnAppearing()
		{
			if (IsLoading)
			{
				if (TestingEmpty)
				{
					Items = new List<SelectDepartureTimeModel>().ToObservableCollection();
				}
								
				IsLoading = false;
			}
			base.OnAppearing();
		}

		/// <summary>
		/// With isRequestNow, the current time is used as both departure and arrival, so
		/// SelectedTime is not read. If authentication fails nothing happens. Errors during
		/// navigation go to HandleWebException; any other exception is swallowed by the outer
		/// catch. The finally block always clears both flags.
		/// </summary>
		private async Task ConfirmCommandAsync(bool isRequestNow = false)
		{
			if (IsBusy) return;
			IsBusy = true;
			IsLoading = true;

			try
			{
				if (await App.Current.AuthenticationManager.EnsureAuthenticated(true))
				{
					try
					{
						var booking = new BookingSummaryModel
						{
							IsRequestNow = isRequestNow,
							Start = Start,
							End = End,
							DepartureTime = isRequestNow ? DateTime.Now : SelectedTime.DepartureInfo.DepartureTime,
							ArrivalTime = isRequestNow ? DateTime.Now : SelectedTime.DepartureInfo.ArrivalTime,
							Direction = OutboundBooking == null ? Dralenix.App.Services.Models.ApiV2.Request.DirectionEnum.Outbound.ToString() : Dralenix.App.Services.Models.ApiV2.Request.DirectionEnum.Inbound.ToString(),
							Service = Service,
							Passengers = Passengers
						};


						// Outbound leg: when a return date exists, the return-time screen gets
						// this leg and false for canRequest, so request-now is never offered
						// there. Otherwise a single-leg list goes to ticket selection or straight
						// to the summary.
						if (OutboundBooking == null)
						{
							DateTime date;
							if (ReturnDate != null)
							{
								date = ReturnDate.Value;

								await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(
									new Views.Bookings.SelectDepartureTimeView(
										Config,
										date,
										RtnService,
										RtnPassengers,
										RtnPickup,
										RtnDropoff,
										false,
										HoursBeforeBooking,
										booking
									)
								);
								return;
							}

							// TicketsDuringFlow puts ticket selection before the summary page.
							if (Config.TicketsDuringFlow)
							{
								await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(
									new Views.Bookings.ChoosquameNoForBookingPage(
										new List<BookingSummaryModel> { booking },
										false
									)
								);
								return;
							}

							await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(
									new Views.Bookings.BookingSummaryToConfirmPage(
										new List<BookingSummaryModel> { booking }
									)
								);
							return;
						}
						
						// Return leg: both legs are passed, outbound first.
						if(Config.TicketsDuringFlow)
						{
							await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(
									new Views.Bookings.ChoosquameNoForBookingPage(
										new List<BookingSummaryModel> { OutboundBooking, booking },
										false
									)
								);
							return;
						}

						await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(
								new Views.Bookings.BookingSummaryToConfirmPage(
									new List<BookingSummaryModel> { OutboundBooking, booking }
								)
							);
					}
					catch(Exception ex)
					{
						await App.Current.HandleWebException(ex, ErrorResources.BookingNotConfirmed, ErrorResources.BookingNotConfirmedTitle);
					}					
				}
			}
			catch (Exception)
			{
				return;
			}
			finally
			{
				IsLoading = false;
				IsBusy = false;
			}
		}


		/// <summary>
		/// When authentication fails, nothing is loaded and IsLoading is left unchanged. Any
		/// failure in the fetch or convert steps results in an empty list. UI-bound properties are
		/// set through the main thread.
		/// </summary>
		private async Task SetBookingTimes()
		{
			if (await App.Current.AuthenticationManager.EnsureAuthenticated(true))
			{
				Device.BeginInvokeOnMainThread(() => { IsLoading = true; });
				
				try
				{
					// Both constructors keep the stops of the leg being booked in Start and End.
					DateTime? dateToUse = OutboundBooking == null ? Date : ReturnDate;
					BusStopViewModel pickup = Start;
					BusStopViewModel dropoff = End;

					// Only the return branch can give null, when ReturnDate is unset.
					if (dateToUse == null)
					{
						await App.Current.DisplayErrorMessage(Dralenix.App.Resources.ErrorResources.MissingTravelDateTitle, Dralenix.App.Resources.ErrorResources.MissingTravelDate);
						return;
					}

					List<BusStopDepartureItemViewModel> timesAvailableToBook = new List<BusStopDepartureItemViewModel>();
					BusStopDepartureModel response;

					response = await App.Current.TelraVoApiService.GetBookingTimesForLineIdAsync(Service.LineId, dateToUse.Value, pickup.Atcocode, dropoff.Atcocode, App.Current.SettingsService.AuthAccessToken);
					timesAvailableToBook.AddRange(response.Items.Select(x => BusStopDepartureItemViewModel.Convert(x, Service, pickup, dropoff)));
				
					// For today only, departures must be at least ten minutes away by route time.
					// For example, at 14:00 a 14:05 departure is dropped and a 14:10 one is kept.
					if (dateToUse.Value.Date == DateTime.Now.Date)
					{
						// remove all times less than the earliest start time
						DateTime validStartTime = DateTime.Now.AddMinutes(10);
						timesAvailableToBook = timesAvailableToBook.Where(x => x.RouteDepartureTime >= validStartTime).ToList();
					}

					// A second filter uses the booking notice. For example, with a notice of 2
					// hours at 14:00, only departures after 16:00 remain.
					Device.BeginInvokeOnMainThread(() => {
						Items = timesAvailableToBook
							.Where(x => x.DepartureTime > _EarliestBookableTime)
							.Select(x => new SelectDepartureTimeModel(x))
							.ToObservableCollection();
					
						// Runs again now that Items holds the loaded departures.
						CheckIfCanBookOnRequestButton(Date);
						IsLoading = false;
					});
				}
				catch
				{
					Device.BeginInvokeOnMainThread(() => { Items = new ObservableCollection<SelectDepartureTimeModel>(); IsLoading = false; });
				}
			}
		}

		/// <summary>
		/// Example: at 14:00 with 2 hours' notice, the earliest time is 16:00. At 23:00 with 2
		/// hours' notice, the limit falls on the next day, so the earliest time becomes that day's
		/// midnight; every next-day departure after 00:00 passes and none today do.
		/// </summary>
		private void SetRequestToday(DateTime date, bool canRequest, int hoursBeforeBooking)
        {
			DateTime b4Booking = DateTime.Now.AddHours(hoursBeforeBooking);

			if (b4Booking.Date == DateTime.Now.Date)
			{
				_EarliestBookableTime = b4Booking;
			}
			else
			{
				_EarliestBookableTime = b4Booking.Date;
			}

			_canRequest = canRequest;
			
			CheckIfCanBookOnRequestButton(date);
		}

		/// <summary>
		/// Shows the Tomorrow text when the date is tomorrow, otherwise the weekday, day and short
		/// month name, and then loads that day's times.
		/// </summary>
		private async Task SetTitleBasedOnDate(DateTime date)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				var tomorrow = DateTime.Now;
				tomorrow = tomorrow.AddDays(1);

				Title = tomorrow.Date == date.Date ? AppResources.Tomorrow : date.ToString("dddd dd MMM");
			});
			await SetBookingTimes();
		}


		/// <summary>
		/// The button shows only when requesting is allowed, the date is today and no listed
		/// departure leaves within 15 minutes. For example, at 10:00 a listed 10:12 departure hides
		/// it, while an earliest departure of 10:20 shows it. A null Items counts as empty, and
		/// entries without DepartureInfo are ignored.
		/// </summary>
		private void CheckIfCanBookOnRequestButton(DateTime date)
		{

			if (_canRequest && date.Date == DateTime.Today)
			{
				var whatTimesAreAvailableToRequestNow = (Items ?? new ObservableCollection<SelectDepartureTimeModel>()).Where(s => s.DepartureInfo?.DepartureTime < DateTime.Now.AddMinutes(15)) ?? new ObservableCollection<SelectDepartureTimeModel>();
				this.ShowRequestNowButton = !whatTimesAreAvailableToRequestNow.Any();
			}
			else
			{
				this.ShowRequestNowButton = false;
			}
		}

		/// <summary>
		/// A departure with no seats left is never selected; it only triggers the extra-capacity
		/// request when that is enabled, and that request is not awaited. SelectedTime is set first
		/// because confirmation reads its times.
		/// </summary>
		private async Task SelectTimeCommandAsync(SelectDepartureTimeModel time)
		{

			if(time.SeatsRemaining <= 0)
			{
				if(this.HasRegisterExtraCapacity)
				{
					SendRegisterInterestInExtraCapacityAsync(
						this.Start,
						this.End,
						time);
				}
        		return;
			}
			
			SelectedTime = time; 
			ConfirmCommandAsync();
		}

		/// <summary>
		/// Sends a support enquiry naming the service, departure time, origin and destination, with
		/// the signed-in user's details (null fields when there is no user). Success is broadcast
		/// through MessagingCenter as ExtraCapacityRequestSuccess. An unsuccessful response or an
		/// exception shows the same error.
		/// </summary>
		private async Task SendRegisterInterestInExtraCapacityAsync(
			BusStopViewModel start,
			BusStopViewModel end,
			SelectDepartureTimeModel departure)
		{
			try
			{
				IsLoading = true;

				var user = App.Current.SettingsService.User;
				string additionalMessage = "\n\nService: " + 
					departure.DepartureInfo.LineName +
					"\nDepartureTime: " + departure.DepartureInfo.DepartureTime +
					"\nOrigin: " + start.Name +
					"\nDestination: " + end.Name;

				var response = await App.Current.ApiService.Support(new SupportInputModel
				{
					Message = additionalMessage,
					EmailAddress = user?.Email,
					EnquiryTypeCode = HelpIssue.AdditionalCapacityRequired,
					EnquiryType = "Request Extra Capacity",
					FirstName = user?.FirstName,
					LastName = user?.LastName,
					MobileNumber = user?.PhoneNumber.Number,
					UserId = user?.Id
				});

				if (response.Success)
				{
					MessagingCenter.Send<String>(nameof(SelectDepartureTimeViewModel), "ExtraCapacityRequestSuccess");
				}
				else
				{
					await App.Current.DisplayErrorMessage(Dralenix.App.Resources.ErrorResources.SendingError, Dralenix.App.Resources.ErrorResources.CannotSentForm);
				}
			}
			catch (Exception)
			{
				await App.Current.DisplayErrorMessage(Dralenix.App.Resources.ErrorResources.SendingError, Dralenix.App.Resources.ErrorResources.CannotSentForm);
			}
			finally
			{
		    	IsLoading = false;
			}
		}

	}

}
