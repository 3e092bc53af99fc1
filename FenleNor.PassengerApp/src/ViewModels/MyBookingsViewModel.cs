/*
 * Shows the user's upcoming bookings grouped by booking type, together with a cache timestamp.
 * GetList_CommandAsync fetches bookings from the data management service, optionally clearing its
 * cache first, maps each recent one into a MyBookingViewModel and stores the result in Items.
 * Setting Items also notifies GroupedItems, which is rebuilt from Items on every read. Cached
 * holds the saved date and drives IsCache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Dralenix.App.Extensions;
using Dralenix.App.Models;
using Dralenix.App.Resources;
using Dralenix.App.Services.Models.ApiV2.Response;
using Dralenix.App.ViewModels;
using Dralenix.App.ViewModels.Booking;
using Dralenix.App.ViewModels.Travel;
using Dralenix.App.Views.Booking;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.ViewModels
{
    public class MyBookingsViewModel : BaseViewModelExtendable
    {
        ObservableCollection<MyBookingViewModel> _Items;
        DateTime? _Cached;
        public bool IsCache => Cached.HasValue;
        public DateTime? Cached
        {
            // The value is stored as given but returned in local time; a value of kind Local, such
            // as DateTime.Now, comes back unchanged.
            get => _Cached.HasValue ? _Cached.Value.ToLocalTime() : (DateTime?)null;
            set
            {
                _Cached = value;
                RaisePropertyChanged(() => Cached);
                // IsCache is derived from Cached, so it is notified here as well.
                RaisePropertyChanged(() => IsCache);
            }
        }

        public MyBookingsViewModel(bool init)
        {
            // With init true, Items starts empty, so GroupedItems yields an empty list rather than
            // null. This constructor leaves Cached unset.
            if (init) Items = new List<MyBookingViewModel>().ToObservableCollection();
        }

        public MyBookingsViewModel()
        {
            // The saved date is used when it compares at least DateTime.MinValue; otherwise the
            // current time is used.
            Cached = App.Current.SettingsService.SavedMyBookingsDate >= DateTime.MinValue
                ? App.Current.SettingsService.SavedMyBookingsDate : DateTime.Now;
        }
        public ObservableCollection<MyBookingViewModel> Items
        {
            get => _Items;
            set
            {
                _Items = value;
                RaisePropertyChanged(() => Items);
                RaisePropertyChanged(() => GroupedItems);
            }
        }

        public List<GroupedItemsList> GroupedItems
        {
            get
            {
                if (_Items == null) return null;

                // GroupBy keeps the order in which each type first appears. For example, types
                // [Scheduled, Pickup, Scheduled] give a Scheduled group of two, followed by a
                // Pickup group of one.
                var allGroups = _Items.GroupBy(x => x.BookingType, x => x);

                var sortedGroup = new List<GroupedItemsList>();

                foreach (var group in allGroups)
                {
                    // Only the PickupRequest type string gets the pickup heading; every other type
                    // goes under scheduled bookings.
                    var groupOrder = new GroupedItemsList(group.Key == BookingType.PickupRequest.ToString() ? AppResources.PickupRequests : AppResources.ScheduledBookings, group);
                    sortedGroup.Add(groupOrder);
                }

                return sortedGroup;
            }
        }

        public ICommand GetList_Command => new Command(async () => await GetList_CommandAsync(true));

        public async Task GetList_CommandAsync(bool forceRefresh = false)
        {
            try
            {
                IsBusy = true;

                if (forceRefresh)
                {
                    App.Current.DataManagementService.ClearMyBookingsCache();
                }

                var result = await App.Current.DataManagementService.GetMyBookings();

                // Keeps bookings whose dropoff is later than one hour ago: at 10:00 a 09:30
                // dropoff stays and an 08:50 one is dropped. The departure date is formatted as
                // short weekday, two-digit day, short month and four-digit year.
                Items = result.Where(x => x.Dropoff.Time > DateTime.Now.AddHours(-1)).Select(x =>
                    new MyBookingViewModel
                    {
                        Id = x.Id,
                        LineName = x.Service.LineName,
                        StartLocation = BusStopViewModel.Convert(x.Pickup),
                        StartTime = x.Pickup.Time,
                        EndLocation = BusStopViewModel.Convert(x.Dropoff),
                        EndTime = x.Dropoff.Time,
                        DepartureDate = x.DateOfDravel.ToString("ddd dd MMM yyyy"),
                        Status = x.Status.ToString(),
                        Direction = x.Direction,
                        JourneyInfo = x.JourneyInfo,
                        Vehicle = x.Vehicle,
                        Service = x.Service,
                        DepartureTime = x.Pickup.Time,
                        BookingType = x.BookingType.ToString()
                    }
                ).ToObservableCollection();
                Cached = App.Current.SettingsService.SavedMyBookingsDate;
            }
            catch (Exception e)
            {
                // A failure skips the assignments above, so the previous Items and Cached stay in
                // place.
                await App.Current.HandleWebException(e, ErrorResources.BookingNotFound, ErrorResources.BookingNotFoundTitle);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
