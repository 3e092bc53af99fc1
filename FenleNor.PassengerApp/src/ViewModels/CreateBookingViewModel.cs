/*
 * Drives a bus booking form with an outbound leg and an optional return leg. It loads bookable
 * services for a chosen date, fills origin and destination lists for the chosen service, and
 * validates the selection before passing it to ChooseDepartureTime. Setters carry side effects:
 * changing the outbound service, origin, destination or date turns the return leg off and clears
 * its fields, and changing an origin rebuilds that leg's destination list. Turning the return leg
 * on after the outbound leg is complete copies the date and passenger count, loads return
 * services, and tries to preselect the reverse journey through JourneyService. Several of these
 * async calls start without await, so lists fill in after the triggering call returns. Problems
 * reach the user through MessagingCenter messages or alerts.
 */
using System;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using FenleNor.PassengerApp.ViewModels.Travel;
using Xamarin.Forms;
using Humanizer;
using System.Windows.Input;
using System.Linq;
using FenleNor.PassengerApp.ViewModels.Notification;
using Dralenix.App.Extensions;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.App.ViewModels;
using Dralenix.App.ViewModels.Travel;
using Dralenix.App.Services.Models.ApiV2.Response;

namespace FenleNor.PassengerApp.ViewModels
{
    /// <summary>
    /// Holds the outbound and return legs side by side. Each helper that takes isReturn works on
    /// the return leg when it is true and on the outbound leg when it is false.
    /// </summary>
    public class CreateBookingViewModel : BaseViewModelExtendable
    {
        public CreateBookingViewModel()
        {
            // MinimumDate is the start of today, but OutboundDate keeps the current time of day.
            // IsOutboundValid needs OutboundDate to be at or after midnight today, so any date
            // chosen today passes, including one that carries 00:00.
            MinimumDate = DateTime.Now.Date;
            // Setting OutboundDate through the property runs SetReturninFalse, so a new instance
            // also starts with every return field cleared.
            OutboundDate = DateTime.Now;
            OutboundPassengers = 1;
            IsReturning = false;
            // This call is not awaited, so the constructor returns while services load.
            // GetServices raises IsLoading for the duration of the load.
            OutboundDatePickerSelectedCommandAsync();
        }

        /// <summary>
        /// Read in OutboundDatePickerSelectedCommandAsync once the service list has loaded, and
        /// matched against each service's VehicleMonitoringCode.
        /// </summary>
        public string InitialServiceIdentifier { get; internal set; }
        public BookingConfigResponseModel _Config { get; set; }
        public BookingConfigResponseModel Config
        {
            get { return _Config; }
            set
            {
                _Config = value;
                RaisePropertyChanged(() => Config);
            }
        }
        /// <summary>
        /// The return setup copies from the outbound service, so choosing a different outbound
        /// service drops the return leg through SetReturninFalse.
        /// </summary>
        ServiceBaseItem _OutboundService { get; set; }
        public ServiceBaseItem OutboundService
        {
            get { return _OutboundService; }
            set
            {
                _OutboundService = value;
                SetReturninFalse();
                RaisePropertyChanged(() => OutboundService);
                RaisePropertyChanged(() => IsOutboundValid);
            }
        }
        ServiceBaseItem _ReturnService { get; set; }
        public ServiceBaseItem ReturnService
        {
            get { return _ReturnService; }
            set
            {
                _ReturnService = value;
                RaisePropertyChanged(() => ReturnService);
                RaisePropertyChanged(() => IsReturnValid);
            }
        }

        /// <summary>
        /// Set from JourneyService.OriginForDestination. FindTimesCommandAsync sends this value as
        /// the outbound origin stop, not OutboundOrigin.
        /// </summary>
        public JourneyPatternModel RealOutboundOrigin { get; private set; }
        public ObservableCollection<ServiceBaseItem> _OutboundServices { get; set; }
        public ObservableCollection<ServiceBaseItem> OutboundServices
        {
            get { return _OutboundServices; }
            set
            {
                _OutboundServices = value;
                RaisePropertyChanged(() => OutboundServices);
            }
        }
        public ObservableCollection<ServiceBaseItem> _ReturnServices { get; set; }
        public ObservableCollection<ServiceBaseItem> ReturnServices
        {
            get { return _ReturnServices; }
            set
            {
                _ReturnServices = value;
                RaisePropertyChanged(() => ReturnServices);
            }
        }

        public ObservableCollection<JourneyPatternModel> _OutboundOriginLocations { get; set; }
        public ObservableCollection<JourneyPatternModel> OutboundOriginLocations
        {
            get { return _OutboundOriginLocations; }
            set
            {
                _OutboundOriginLocations = value;
                RaisePropertyChanged(() => OutboundOriginLocations);
            }
        }

        public ObservableCollection<JourneyPatternModel> _OutboundDestinationLocations { get; set; }
        public ObservableCollection<JourneyPatternModel> OutboundDestinationLocations
        {
            get { return _OutboundDestinationLocations; }
            set
            {
                _OutboundDestinationLocations = value;
                RaisePropertyChanged(() => OutboundDestinationLocations);
            }
        }

        public ObservableCollection<JourneyPatternModel> _ReturnOriginLocations { get; set; }
        public ObservableCollection<JourneyPatternModel> ReturnOriginLocations
        {
            get { return _ReturnOriginLocations; }
            set
            {
                _ReturnOriginLocations = value;
                RaisePropertyChanged(() => ReturnOriginLocations);
            }
        }
        public ObservableCollection<JourneyPatternModel> _ReturnDestinationLocations { get; set; }
        public ObservableCollection<JourneyPatternModel> ReturnDestinationLocations
        {
            get { return _ReturnDestinationLocations; }
            set
            {
                _ReturnDestinationLocations = value;
                RaisePropertyChanged(() => ReturnDestinationLocations);
            }
        }

        public JourneyPatternModel _OutboundOrigin { get; set; }
        public JourneyPatternModel OutboundOrigin
        {
            get { return _OutboundOrigin; }
            set
            {
                // The value is stored before OriginChangedCommandAsync runs because that method
                // reads OutboundOrigin to rebuild the destination list for the new origin.
                _OutboundOrigin = value;
                OriginChangedCommandAsync(false);
                SetReturninFalse();
                RaisePropertyChanged(() => OutboundOrigin);
                RaisePropertyChanged(() => IsOutboundValid);
            }
        }
        public JourneyPatternModel _ReturnOrigin { get; set; }
        public JourneyPatternModel ReturnOrigin
        {
            get { return _ReturnOrigin; }
            set
            {
                // Setting this rebuilds ReturnDestinationLocations for the new origin.
                // TryToSetUpReturnJourney relies on that, because it picks ReturnDestination from
                // the rebuilt list straight afterwards.
                _ReturnOrigin = value;
                OriginChangedCommandAsync(true);
                RaisePropertyChanged(() => ReturnOrigin);
                RaisePropertyChanged(() => IsReturnValid);
            }
        }
        public JourneyPatternModel _OutboundDestination { get; set; }
        public JourneyPatternModel OutboundDestination
        {
            get { return _OutboundDestination; }
            set
            {
                _OutboundDestination = value;
                SetReturninFalse();
                RaisePropertyChanged(() => OutboundDestination);
                RaisePropertyChanged(() => IsOutboundValid);
            }
        }
        public JourneyPatternModel _ReturnDestination { get; set; }
        public JourneyPatternModel ReturnDestination
        {
            get { return _ReturnDestination; }
            set
            {
                _ReturnDestination = value;
                RaisePropertyChanged(() => ReturnDestination);
                RaisePropertyChanged(() => IsReturnValid);
            }
        }

        public bool _IsReturning { get; set; }
        public bool IsReturning
        {
            get
            {
                return _IsReturning;
            }
            set
            {
                _IsReturning = value;
                RaisePropertyChanged(() => IsReturning);
            }
        }
        DateTime _MinimumDate { get; set; }
        public DateTime MinimumDate
        {
            get
            {
                return _MinimumDate;
            }
            set
            {
                _MinimumDate = value;
                RaisePropertyChanged(() => MinimumDate);
            }
        }
        DateTime? _ReturnDate { get; set; }
        public DateTime? ReturnDate
        {
            get { return _ReturnDate; }
            set
            {
                _ReturnDate = value;
                RaisePropertyChanged(() => ReturnDate);
                RaisePropertyChanged(() => IsReturnValid);
            }
        }
        DateTime _OutboundDate { get; set; }
        public DateTime OutboundDate
        {
            get { return _OutboundDate; }
            set
            {
                _OutboundDate = value;
                SetReturninFalse();
                RaisePropertyChanged(() => OutboundDate);
                RaisePropertyChanged(() => IsOutboundValid);
            }
        }
        int _OutboundPassengers { get; set; }
        public int OutboundPassengers
        {
            get { return _OutboundPassengers; }
            set
            {
                _OutboundPassengers = value;
                RaisePropertyChanged(() => OutboundPassengers);
            }
        }
        int _ReturnPassengers { get; set; }
        public int ReturnPassengers
        {
            get { return _ReturnPassengers; }
            set
            {
                _ReturnPassengers = value;
                RaisePropertyChanged(() => ReturnPassengers);
            }
        }
        /// <summary>
        /// Computed on every read. The setters for service, origin, destination and date raise a
        /// change for it, and ReturnHasBeenToggled checks it before prefilling a return leg.
        /// </summary>
        public bool IsOutboundValid =>
            OutboundPassengers > 0
            && OutboundDate >= DateTime.Now.Date
            && OutboundService != null
            && OutboundOrigin != null
            && OutboundDestination != null;
        /// <summary>
        /// ReturnDate must be later than midnight today. A return date of exactly today at 00:00
        /// fails, while an outbound date at that time passes. ReturnHasBeenToggled copies
        /// OutboundDate, including its time of day.
        /// </summary>
        public bool IsReturnValid =>
            ReturnPassengers > 0
            && ReturnDate != null
            && ReturnDate.Value > DateTime.Now.Date
            && ReturnService != null
            && ReturnOrigin != null
            && ReturnDestination != null;

        /// <summary>
        /// Each read creates a new Command. The bool parameter selects the return leg (true) or the
        /// outbound leg (false).
        /// </summary>
        public ICommand ServiceChangedCommand => new Command<bool>(async isReturn => await ServiceChangedCommandAsync(isReturn));
        public ICommand OriginChangedCommand => new Command<bool>(async isReturn => await OriginChangedCommandAsync(isReturn));
        public ICommand SwitchOriginAndDestinationCommand => new Command(async () => await SwitchOriginAndDestinationCommandAsync());
        public ICommand DestinationChangedCommand => new Command<bool>(async isReturn => await DestinationChangedCommandAsync(isReturn));
        public ICommand FindTimesCommand => new Command(async () => await FindTimesCommandAsync());
        public ICommand OutboundDatePickerSelectedCommand => new Command(async () => await OutboundDatePickerSelectedCommandAsync());
        public ICommand ReturnDatePickerSelectedCommand => new Command(async () => await ReturnDatePickerSelectedCommandAsync());
        public ICommand ToggleReturnCommand => new Command(async () => await ToggleReturnCommandAsync());


        /// <summary>
        /// Called by every outbound setter that changes the journey. Setting IsReturning to false
        /// first makes ReturnHasBeenToggled take its reset branch.
        /// </summary>
        private void SetReturninFalse()
        {
            IsReturning = false;
            ReturnHasBeenToggled();
        }

        /// <summary>
        /// Toggling on while IsOutboundValid is false sends ReturnHasBeenToggled down its reset
        /// branch, which sets IsReturning back to false. The toggle therefore springs back off.
        /// </summary>
        async Task ToggleReturnCommandAsync()
        {
            IsReturning = !IsReturning;
            ReturnHasBeenToggled();
        }

        /// <summary>
        /// Prefill or reset return data 
        /// </summary>
        public async Task ReturnHasBeenToggled()
        {
            // Both conditions are needed. The return search compares against
            // OutboundService.VehicleMonitoringCode, and IsOutboundValid guarantees that
            // OutboundService is not null.
            if (IsReturning && IsOutboundValid)
            {
                ReturnDate = OutboundDate;
                ReturnPassengers = OutboundPassengers;
                // Not awaited. The return service list and any preselected return stops appear
                // once GetServices completes.
                ReturnDatePickerSelectedCommandAsync();
            }
            else
            {
                IsReturning = false;
                ReturnDate = null;
                // ReturnService is cleared before ReturnOrigin. Setting ReturnOrigin runs
                // OriginChangedCommandAsync(true), which then finds no service and does nothing.
                ReturnService = null;
                ReturnOrigin = null;
                ReturnDestination = null;
            }
        }

        async Task OutboundDatePickerSelectedCommandAsync()
        {
            // Replaces the whole list each time the date changes. Because of the catch inside
            // GetServices, a failed load leaves an empty list rather than an exception.
            OutboundServices = await GetServices(OutboundDate);
            // picks an outbound service if it is passed with services
            if (!string.IsNullOrEmpty(InitialServiceIdentifier) && OutboundService == null)
            {
                // FirstOrDefault leaves OutboundService null if no bookable service on that date
                // matches InitialServiceIdentifier. The check on OutboundService being null means the
                // preset applies only until a service is chosen.
                OutboundService = OutboundServices.FirstOrDefault(x => x.VehicleMonitoringCode == InitialServiceIdentifier);
            }
            else if (OutboundServices.Count == 1)
            {
                // Also taken when a service is already chosen. In that case, if the new date has
                // exactly one bookable service, that service replaces the current choice and the
                // return leg is reset.
                OutboundService = OutboundServices.First();
            }
            // try to set up lists for origins/destintations if there is an outbound service
            if (OutboundService != null)
            {
                // The origin list is built first, then the destination list, which is filtered by
                // the current OutboundOrigin.
                GetServiceLocationsOriginStop(false);
                GetServiceLocationsDesitnationStop(false);
            }
        }

        async Task ReturnDatePickerSelectedCommandAsync()
        {
            if (ReturnDate is DateTime date)
            {
                ReturnServices = await GetServices(date);
                // if we're trying to search for return services on the same date as outbound journey, try to find the same service
                ReturnService = ReturnServices.FirstOrDefault(x => x.VehicleMonitoringCode == OutboundService.VehicleMonitoringCode);
                // When exactly one service exists it is selected, even if the vehicle-code match
                // above found nothing.
                if (ReturnServices.Count == 1)
                {
                    // there is only one bus expected so preselect it.
                    ReturnService = ReturnServices.FirstOrDefault();
                }
                // if we've found the service for the return journey we must try to find the locations that match the journey
                TryToSetUpReturnJourney();
            }
        }
        void TryToSetUpReturnJourney()
        {
            if (ReturnService != null)
            {
                GetServiceLocationsOriginStop(true);
                GetServiceLocationsDesitnationStop(true);
                // The outbound origin is recomputed from the current outbound selection so that
                // the reverse lookup starts from it.
                RealOutboundOrigin = new JourneyService().OriginForDestination(OutboundService, OutboundOrigin, OutboundDestination);
                var estimatedReturnJourney = new JourneyService().ReturnJourneyByStopName(ReturnService, RealOutboundOrigin, OutboundDestination);
                if (estimatedReturnJourney == null)
                {
                    // Sent with the class name as the sender. The return origin and destination
                    // are left unset.
                    MessagingCenter.Send<string>(nameof(CreateBookingViewModel), "NoReturnJourney");
                }
                else
                {
                    // The origin is set first because its setter rebuilds
                    // ReturnDestinationLocations, and the destination is then looked up in that
                    // rebuilt list. Both lookups match on Name, and First throws when no entry has
                    // that name.
                    ReturnOrigin = ReturnOriginLocations.First(x => x.Name == estimatedReturnJourney.Origin.Name);
                    ReturnDestination = ReturnDestinationLocations.First(x => x.Name == estimatedReturnJourney.Destination.Name);
                }
            }
        }
        /// <summary>
        /// Reverses the outbound leg on the same service. It does nothing unless the service,
        /// origin and destination are all set.
        /// </summary>
        async Task SwitchOriginAndDestinationCommandAsync()
        {
            if (OutboundService != null && OutboundOrigin != null && OutboundDestination != null)
            {
                RealOutboundOrigin = new JourneyService().OriginForDestination(OutboundService, OutboundOrigin, OutboundDestination);
                var estimatedReturnJourney = new JourneyService().ReturnJourneyByStopName(OutboundService, RealOutboundOrigin, OutboundDestination);
                if (estimatedReturnJourney == null)
                {
                    MessagingCenter.Send<string>(nameof(CreateBookingViewModel), "NoReturnJourney");
                }
                else
                {
                    // The origin list is refreshed so the new origin can be found. Setting
                    // OutboundOrigin then rebuilds the destination list, and both setters turn the
                    // return leg off.
                    GetServiceLocationsOriginStop(false);
                    OutboundOrigin = OutboundOriginLocations.First(x => x.Name == estimatedReturnJourney.Origin.Name);
                    OutboundDestination = OutboundDestinationLocations.First(x => x.Name == estimatedReturnJourney.Destination.Name);
                }
            }

        }

        /// <summary>
        /// Contains no await, so it runs to completion before returning. That is why the setters
        /// can call it without awaiting.
        /// </summary>
        async Task OriginChangedCommandAsync(bool isReturn)
        {
            var item = isReturn ? ReturnService : OutboundService;
            if (item != null)
            {
                GetServiceLocationsDesitnationStop(isReturn);
            }
        }
        async Task DestinationChangedCommandAsync(bool isReturn)
        {

        }
        /// <summary>
        /// Stops at the first failed check and shows one alert. The outbound date is checked first,
        /// and the return date only when IsReturning is true.
        /// </summary>
        async Task<bool> AreDatesValid()
        {
            if (OutboundDate.ToStartOfDay() < DateTime.Now.Date)
            {
                await App.Current.MainPage.DisplayAlert(Dralenix.App.Resources.ErrorResources.FormIncomplete, Dralenix.App.Resources.ErrorResources.OutboundDateInPast, Dralenix.App.Resources.AppResources.OK);
                return false;
            }
            else if (IsReturning)
            {
                if (ReturnDate == null)
                {
                    await App.Current.MainPage.DisplayAlert(Dralenix.App.Resources.ErrorResources.FormIncomplete, Dralenix.App.Resources.ErrorResources.SelectReturnDate, Dralenix.App.Resources.AppResources.OK);
                    return false;
                }
                else if (ReturnDate?.ToStartOfDay() < OutboundDate.ToStartOfDay())
                {
                    await App.Current.MainPage.DisplayAlert(Dralenix.App.Resources.ErrorResources.FormIncomplete, Dralenix.App.Resources.ErrorResources.ReturnDateAfterOutboundDate, Dralenix.App.Resources.AppResources.OK);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks fields in form order and reports only the first gap. Return-leg fields are
        /// checked only while IsReturning is true.
        /// </summary>
        async Task<bool> IsJourneyValid()
        {
            if (OutboundPassengers < 1)
            {
                await App.Current.MainPage.DisplayAlert(Dralenix.App.Resources.ErrorResources.FormIncomplete, Dralenix.App.Resources.ErrorResources.SelectPassengers, Dralenix.App.Resources.AppResources.OK);
                return false;
            }
            else if (OutboundService == null)
            {
                await App.Current.MainPage.DisplayAlert(Dralenix.App.Resources.ErrorResources.FormIncomplete, Dralenix.App.Resources.ErrorResources.SelectService, Dralenix.App.Resources.AppResources.OK);
                return false;
            }
            else if (OutboundOrigin == null)
            {
                await App.Current.MainPage.DisplayAlert(Dralenix.App.Resources.ErrorResources.FormIncomplete, Dralenix.App.Resources.ErrorResources.SelectOrigin, Dralenix.App.Resources.AppResources.OK);
                return false;
            }
            else if (OutboundDestination == null)
            {
                await App.Current.MainPage.DisplayAlert(Dralenix.App.Resources.ErrorResources.FormIncomplete, Dralenix.App.Resources.ErrorResources.SelectDestination, Dralenix.App.Resources.AppResources.OK);
                return false;
            }
            if (IsReturning)
            {
                if (ReturnPassengers < 1)
                {
                    await App.Current.MainPage.DisplayAlert(Dralenix.App.Resources.ErrorResources.FormIncomplete, Dralenix.App.Resources.ErrorResources.SelectPassengers, Dralenix.App.Resources.AppResources.OK);
                    return false;
                }
                else if (ReturnService == null)
                {
                    await App.Current.MainPage.DisplayAlert(Dralenix.App.Resources.ErrorResources.FormIncomplete, Dralenix.App.Resources.ErrorResources.SelectService, Dralenix.App.Resources.AppResources.OK);
                    return false;
                }
                else if (ReturnOrigin == null)
                {
                    await App.Current.MainPage.DisplayAlert(Dralenix.App.Resources.ErrorResources.FormIncomplete, Dralenix.App.Resources.ErrorResources.SelectOrigin, Dralenix.App.Resources.AppResources.OK);
                    return false;
                }
                else if (ReturnDestination == null)
                {
                    await App.Current.MainPage.DisplayAlert(Dralenix.App.Resources.ErrorResources.FormIncomplete, Dralenix.App.Resources.ErrorResources.SelectDestination, Dralenix.App.Resources.AppResources.OK);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// IsJourneyValid runs only when the dates pass, so the user sees at most one alert per
        /// tap.
        /// </summary>
        async Task FindTimesCommandAsync()
        {
            if (!await AreDatesValid())
            {
                return;
            }
            else if (! await IsJourneyValid())
            {
                return;
            }

            try
            {
                IsLoading = true;
                // Recomputed here so that the stop sent matches the current selection.
                RealOutboundOrigin = new JourneyService().OriginForDestination(OutboundService, OutboundOrigin, OutboundDestination);
                var origin = BusStopViewModel.Convert(RealOutboundOrigin, false, false);
                var destination = BusStopViewModel.Convert(OutboundDestination, false, false);
                BusStopViewModel returnOrigin = null;
                BusStopViewModel returnDestination = null;

                if (IsReturning)
                {
                    // The return origin also passes through OriginForDestination, while the return
                    // destination is converted as chosen.
                    returnOrigin = BusStopViewModel.Convert(new JourneyService().OriginForDestination(ReturnService, ReturnOrigin, ReturnDestination), false, false);
                    returnDestination = BusStopViewModel.Convert(ReturnDestination, false, false);
                }
                // Request is false when BookingOptions is missing, and the minimum advance hours
                // default to 0. Return values are passed even when not returning; the reset branch
                // of ReturnHasBeenToggled leaves ReturnDate and ReturnService null.
                await App.Current.NavigationService.ChooseDepartureTime(Config, OutboundService, OutboundPassengers, origin, destination, OutboundService.BookingOptions?.Request == true, OutboundService.BookingOptions?.HoursBeforeBookingAdvance ?? 0, OutboundDate, ReturnDate, returnOrigin, returnDestination, ReturnService, ReturnPassengers);
            }
            catch (Exception e)
            {
                // Any exception from conversion or navigation becomes an alert, with the message
                // as its title and the stack trace as its body.
                await App.Current.MainPage.DisplayAlert(e.Message, e.StackTrace, Dralenix.App.Resources.AppResources.Thanks.ToLower());
            }
            finally
            {
                // Runs on success and on failure, so the loading state is always cleared.
                IsLoading = false;
            }
        }

        /// <summary>
        /// This returns only the services whose BookingOptions.CanBook is true. Items without
        /// BookingOptions are skipped. Any failure yields an empty collection instead of
        /// throwing, so callers can count and enumerate the result.
        /// </summary>
        public async Task<ObservableCollection<ServiceBaseItem>> GetServices(DateTime date)
        {
            try
            {
                IsLoading = true;
                // Results are limited to the region stored in SettingsService for the given date,
                // and exclude school services.
                var servicesReponse = await App.Current.TelraVoApiService.GetServicesForRegionAsync(
                    App.Current.SettingsService.Region.Id,
                    date, // departure date
                    true, // only in region filter
                    false, // don't search for school services
                    false // not in dev
                );
                var response = servicesReponse.Items.Where(x=> x.BookingOptions?.CanBook == true);
                return response.ToObservableCollection();
            }
            catch (Exception)
            {
                return new ObservableCollection<ServiceBaseItem>();
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Reports an out-of-window date by throwing an exception whose message is user-facing
        /// text; ServiceChangedCommandAsync catches it. Returns quietly when no service is chosen
        /// for the leg.
        /// </summary>
        async Task CheckBookingInfoDates(bool isReturn)
        {
            var service = isReturn ? ReturnService : OutboundService;
            // For the return leg this may be null. Lifted comparisons with null are false, so
            // neither check throws.
            DateTime? selectedDate = isReturn ? ReturnDate : OutboundDate;
            if (service == null) { return; }
            var minHoursAdvnce = service?.BookingOptions?.HoursBeforeBookingAdvance ?? 0;
            var maxHourseInAdnace = service?.BookingOptions?.HoursCanBookInAdvance ?? 0;

            // Moves the reference time three minutes earlier, giving every window bound a small
            // allowance.
            var now = DateTime.Now.AddMinutes(-3);
            var earliestMinDateTime = now.AddHours(minHoursAdvnce);
            var latestMaxDateTime = now.AddHours(maxHourseInAdnace);
            // Example: at 10:00 with 2 minimum hours, earliest is 11:57 today and is shown with
            // its time. With 20 hours, earliest is 05:57 tomorrow and is shown as tomorrow 00:00.
            var bookable = earliestMinDateTime.Date == DateTime.Now.Date ? earliestMinDateTime : earliestMinDateTime.Date;
            var bookableMax = latestMaxDateTime.Date == DateTime.Now.Date ? latestMaxDateTime : latestMaxDateTime.Date;

            // The minimum-advance sentence appears only when the service sets a positive minimum;
            // otherwise the text is empty.
            var introMinDate = minHoursAdvnce > 0 ?
            $"{string.Format(Dralenix.App.Resources.AppResources.BookingInformationMinDate, minHoursAdvnce, bookable.ToString("f"))} "
            : "";

            // The "f" format gives the full date with a short time.
            var advanceDateMessage = $"{string.Format(Dralenix.App.Resources.AppResources.BookingInformationMaxDate, maxHourseInAdnace, bookableMax.ToString("f"))}";

            // Both bounds pass through At, so the window is tested against day-adjusted limits
            // rather than the exact hour offsets.
            if (selectedDate < earliestMinDateTime.At(0, 0, 0, 0))
            {
                throw new Exception(introMinDate ?? "");
            }
            if (selectedDate > latestMaxDateTime.At(23, 59, 59, 999))
            {
                throw new Exception(advanceDateMessage ?? "");
            }
        }

        async Task ServiceChangedCommandAsync(bool isReturn)
        {
            try
            {
                // An exception here skips the list rebuild, so the previous origin and destination
                // lists stay in place.
                await CheckBookingInfoDates(isReturn);
                GetServiceLocationsOriginStop(isReturn);
                GetServiceLocationsDesitnationStop(isReturn);
            }
            catch (Exception e2)
            {
                // The booking-window text travels as the message argument under
                // "OutsideBookingWindow".
                MessagingCenter.Send(nameof(CreateBookingViewModel), "OutsideBookingWindow", e2.Message);
            }

        }
        /// <summary>
        /// Contains no await, so it finishes before returning, and callers can rely on the list
        /// being set. Both stop arguments are null, so origins are listed for the service alone.
        /// </summary>
        async void GetServiceLocationsOriginStop(bool isReturn)
        {
            var service = isReturn ? ReturnService : OutboundService;
            if (service is ServiceBaseItem item)
            {
                var all = new JourneyService()
                .GetOriginOptionsBasedOnServiceAndStopName(item, null, null);
                _OriginLocations(isReturn, all.ToList().ToObservableCollection());
            }
            else
            {
                // Clearing through the setters also runs their side effects; for the outbound leg
                // that turns the return leg off.
                _OriginNull(isReturn);
                _DestinationNull(isReturn);
            }
        }
        async void GetServiceLocationsDesitnationStop(bool isReturn)
        {
            var service = isReturn ? ReturnService : OutboundService;
            var origin = isReturn ? ReturnOrigin : OutboundOrigin;
            if (service is ServiceBaseItem item)
            {
                // Destinations are narrowed by the chosen origin's stop codes. When no origin is
                // chosen, both arguments are null.
                var all = new JourneyService().GetDestinationOptionsBasedOnServiceAndStopName(item, origin?.ApproxOppositeBusStopCodeAndSelf(), origin?.AtcoCode);
                _DestinationLocations(isReturn, all.ToList().ToObservableCollection());
            }
            else
            {
                _OriginNull(isReturn);
                _DestinationNull(isReturn);
            }
        }
        /// <summary>
        /// Assigning through the property raises a change notification, so bound pickers receive
        /// the new list.
        /// </summary>
        void _OriginLocations(bool isReturn, ObservableCollection<JourneyPatternModel> allLocations)
        {
            if (isReturn)
            {
                ReturnOriginLocations = allLocations.ToObservableCollection();
            }
            else
            {
                OutboundOriginLocations = allLocations.ToObservableCollection();
            }
        }
        void _DestinationLocations(bool isReturn, ObservableCollection<JourneyPatternModel> allLocations)
        {
            if (isReturn)
            {
                ReturnDestinationLocations = allLocations.ToObservableCollection();
            }
            else
            {
                OutboundDestinationLocations = allLocations.ToObservableCollection();
            }
        }
        void _OriginNull(bool isReturn)
        {
            if (isReturn)
            {
                ReturnOrigin = null;
            }
            else
            {
                OutboundOrigin = null;
            }
        }
        void _DestinationNull(bool isReturn)
        {
            if (isReturn)
            {
                ReturnDestination = null;
            }
            else
            {
                OutboundDestination = null;
            }
        }
    }
}
