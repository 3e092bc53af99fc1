using Dralenix.App;
using Dralenix.App.Extensions;
using Dralenix.App.Resources;
using Dralenix.App.ViewModels.Travel;
using FenleNor.PassengerApp.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Bookings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectDepartureTimeTabbedPage : TabbedPage
    {
        /// <summary>
        /// Each tab gets its own new BusStopViewModel instances.
        /// </summary>
        public SelectDepartureTimeTabbedPage ()
        {
			InitializeComponent();
            BindingContext = new SelectDepartureTimeTabbedViewModel();

			// Today's window starts at the current moment rather than at midnight, so at 14:30 it
			// runs from 14:30 to ToEndOfDay.
			Children.Add(new SelectDepartureTimeView(
				AppResources.Today,
				DateTime.Now,
                DateTime.Now.ToEndOfDay(),
                lineId: 0,
                pickup: new BusStopViewModel(),
                dropoff: new BusStopViewModel(),
                isOptionsEnabled: true));

			// Tomorrow is now plus one day, widened by ToStartOfDay and ToEndOfDay to cover that
			// whole day.
			var tomorrow = DateTime.Now.AddDays(1);
			Children.Add(new SelectDepartureTimeView(
				AppResources.Tomorrow,
				tomorrow.ToStartOfDay(),
				tomorrow.ToEndOfDay(),
                lineId: 0,
                pickup: new BusStopViewModel(),
                dropoff: new BusStopViewModel(),
                isOptionsEnabled: true));
		}

		public SelectDepartureTimeTabbedPage(int lineId, BusStopViewModel pickup, BusStopViewModel dropoff)
        {
			InitializeComponent();

			BindingContext = new SelectDepartureTimeTabbedViewModel();

            // Both tabs receive the same pickup and dropoff objects.
            Children.Add(new SelectDepartureTimeView(
                AppResources.Today,
                DateTime.Now,
                DateTime.Now.ToEndOfDay(),
                lineId,
                pickup,
                dropoff,
                isOptionsEnabled: true));

            var tomorrow = DateTime.Now.AddDays(1);
            Children.Add(new SelectDepartureTimeView(
                AppResources.Tomorrow,
                tomorrow.ToStartOfDay(),
                tomorrow.ToEndOfDay(),
                lineId,
                pickup,
                dropoff,
                isOptionsEnabled: true));
		}
	}
}
