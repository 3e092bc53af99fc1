/*
 * Shows a bus line's timetable as one summary per stop, giving the earliest and latest departure
 * in the morning, afternoon and evening. The constructor that takes a service copies its name,
 * description and PDF link into a new view model marked as loading, and stores the line id. When
 * the page appears, it fetches that line's timetables and collects the distinct stop codes across
 * all journeys. It then builds each stop's summary with GroupBusStopWithFirstLastStop and
 * FirstOrLast and sorts the summaries by stop name. The parameterless constructor binds a dummy
 * model with loading already off, so it never triggers a fetch.
 */
using System;
using System.Globalization;
using System.Linq;
using Dralenix.App.Converters;
using Dralenix.App.Extensions;
using Dralenix.App.Resources;
using Dralenix.App.ViewModels;
using Dralenix.App.ViewModels.Travel;
using Dralenix.App.Views;
using Dralenix.App.Views.Track.Lines;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Travel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimetableView : ContentPage
    {
        int lineId;
        int id;
        public TimetableView()
        {
            var viewModel= TimetableViewModel.Dummy();
            viewModel.IsLoading = false;
            BindingContext=viewModel;
            InitializeComponent();
        }
        public TimetableView(BusServiceItemViewModel service)
        {
            BindingContext = new TimetableViewModel
            {
                Title = service.Name,
                Description = service.Description,
                IsLoading =true,
                TimetablePdf=service.TimetablePdf
            };
            // The download button appears only when the service has a PDF link.
            if (!string.IsNullOrEmpty(service.TimetablePdf))
            {
                var downloadItem = new ToolbarItem
                {
                    Text = AppResources.Timetable,
                    IconImageSource = (ImageSource)new FontAwesomeConverter().Convert("fas, download", null, Color.White, CultureInfo.CurrentCulture)
                };
                downloadItem.Clicked += async (sender, e) => {

                    // Opens the PDF link in the platform's preferred browser instead of inside the
                    // app.
                    await Browser.OpenAsync(service.TimetablePdf, BrowserLaunchMode.SystemPreferred);
                };
                ToolbarItems.Add(downloadItem);
            }
            lineId =service.LineId;
            id = service.Id;
            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            // This runs only while IsLoading is true. The finally block clears it, so later
            // appearances of the page reuse the stops already loaded.
            if (BindingContext is TimetableViewModel viewModel && viewModel.IsLoading)
            {
                try
                {
                    // Uses the lineId stored by the constructor.
                    var timetableResult = await App.Current.TelraVoApiService.GetTimetableByLineId(lineId);

                    // get all stops from timetable
                    var allStops = timetableResult.Timetables.SelectMany(s => s.Journeys.SelectMany(f=>f.BusStopDepartures.Select(b=>b.AtcoCode))).Distinct().ToList();

                    //get all in and out times for that stop in the timetable
                    ((TimetableViewModel)BindingContext).BusStops = allStops.Select(stop=>GroupBusStopWithFirstLastStop(stop, timetableResult.Timetables)).OrderBy(x=>x.Name).ToObservableCollection();
                }
                catch
                {
                    
                }
                finally
                {
                    ((TimetableViewModel)BindingContext).IsLoading = false;
                }
            }
        }

        private TimetableBusStopViewModel GroupBusStopWithFirstLastStop(string stop, System.Collections.Generic.List<Dralenix.App.Services.Models.ApiV2.Response.TimetableEntity> timetables)
        {
            // Collects every departure at this stop across all timetables and journeys. The stop
            // codes come from the same data, so there is at least one match and the name and
            // indicator below are filled.
            var journeyDepartures = timetables.SelectMany(x => x.Journeys.SelectMany(w => w.BusStopDepartures.Where(r=>r.AtcoCode==stop)));
            // Departures before 12:00 count as morning, 12:00 up to but not including 16:00 as
            // afternoon, and 16:00 onwards as evening. For example, 15:59 is afternoon and 16:00
            // is evening.
            return new TimetableBusStopViewModel
            {
                Name = journeyDepartures.FirstOrDefault()?.BusStopName,
                Identifier = journeyDepartures.FirstOrDefault()?.Indicator,
                Morning = FirstOrLast(journeyDepartures.Where(x=>x.DepartureTime.TimeOfDay<new TimeSpan(12,0,0))),
                Afternoon = FirstOrLast(journeyDepartures.Where(x=>x.DepartureTime.TimeOfDay>=new TimeSpan(12,0,0) && x.DepartureTime.TimeOfDay<new TimeSpan(16,0,0))),
                Evening = FirstOrLast(journeyDepartures.Where(x=>x.DepartureTime.TimeOfDay>=new TimeSpan(16,0,0)))
            };
        }

        private TimetableFirstLastServiceViewModel FirstOrLast(System.Collections.Generic.IEnumerable<Dralenix.App.Services.Models.ApiV2.Response.BusStopDepartureEntity> departures)
        {
            // A period with no departures yields null instead of a summary.
            if(!departures.Any())
            {
                return null;
            }
            // The earliest and latest departures are formatted as 24-hour HH:mm. With a single
            // departure at 07:15, both FirstService and LastService are 07:15. Ordering uses the
            // full DepartureTime, so the date also counts, not only the time of day.
            return new TimetableFirstLastServiceViewModel
            {
                FirstService = departures.OrderBy(x => x.DepartureTime).FirstOrDefault().DepartureTime.ToString("HH:mm"),
                LastService = departures.OrderByDescending(x => x.DepartureTime).FirstOrDefault().DepartureTime.ToString("HH:mm"),
            };
        }

        void TapGestureRecognizer_NoOp(object sender, EventArgs e)
        {
        }
    }
}
