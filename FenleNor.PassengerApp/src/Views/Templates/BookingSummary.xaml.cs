/*
 * Shows a booked journey's departure and arrival times, its origin and destination stops, and a
 * list of journey pattern entries that can be expanded or collapsed. Values come in through
 * bindable properties. Each property's change callback writes the new value back through the
 * matching CLR property, so the Stops setter's extra steps also run when a binding sets Stops.
 * StopsCount and ShowStops are plain properties that raise their own change notifications for the
 * XAML to bind to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.App.ViewModels.Travel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingSummary : ContentView
    {
        /// <summary>
        /// Each property registers a static callback that sends changes made through bindings on to
        /// the instance setter below.
        /// </summary>
        public static readonly BindableProperty DepartureTimeProperty = BindableProperty.Create(nameof(DepartureTime), typeof(DateTime), typeof(BookingSummary), propertyChanged: OnDepartureTimePropertyChanged);
        public static readonly BindableProperty ArrivalTimeProperty = BindableProperty.Create(nameof(ArrivalTime), typeof(DateTime), typeof(BookingSummary), propertyChanged: OnArrivalTimePropertyChanged);
        public static readonly BindableProperty OriginProperty  = BindableProperty.Create(nameof(Origin), typeof(BusStopViewModel), typeof(BookingSummary), propertyChanged: OnOriginPropertyChanged);
        public static readonly BindableProperty DestinationProperty  = BindableProperty.Create(nameof(Destination), typeof(BusStopViewModel), typeof(BookingSummary), propertyChanged: OnDestinationPropertyChanged);
        public static readonly BindableProperty StopsProperty  = BindableProperty.Create(nameof(Stops), typeof(List<JourneyPatternModel>), typeof(BookingSummary), propertyChanged: OnStopsPropertyChanged);

        public DateTime DepartureTime
        {
            get => (DateTime)GetValue(DepartureTimeProperty);
            set => SetValue(DepartureTimeProperty, value);
        }
        public DateTime ArrivalTime
        {
            get => (DateTime)GetValue(ArrivalTimeProperty);
            set => SetValue(ArrivalTimeProperty, value);
        }
        public BusStopViewModel Origin
        {
            get => (BusStopViewModel)GetValue(OriginProperty);
            set => SetValue(OriginProperty, value);
        }
        public BusStopViewModel Destination
        {
            get => (BusStopViewModel)GetValue(DestinationProperty);
            set => SetValue(DestinationProperty, value);
        }
        /// <summary>
        /// Setting Stops also refreshes StopsCount and may expand the list; binding updates reach
        /// this setter through OnStopsPropertyChanged.
        /// </summary>
        public List<JourneyPatternModel> Stops
        {
            get => (List<JourneyPatternModel>)GetValue(StopsProperty);
            set
            {
                SetValue(StopsProperty, value);
                // A list with exactly one entry is shown expanded at once; any other count leaves
                // ShowStops as it was. For example, a one-item list sets ShowStops to true, and a
                // later three-item list keeps it true.
                if (value != null && value.Count() == 1)
                {
                    ShowStops = true;
                }
                // StopsCount is computed rather than stored, so its change has to be announced
                // each time Stops changes.
                OnPropertyChanged(nameof(StopsCount));
            }
        }

        /// <summary>
        /// Starts false, so the stops list is collapsed until the single-entry rule or the toggle
        /// opens it.
        /// </summary>
        private bool _ShowStops;
        public bool ShowStops
        {
            get => _ShowStops;
            set
            {
                _ShowStops = value;
                OnPropertyChanged(nameof(ShowStops));
            }
        }

        /// <summary>
        /// Returns 0 when Stops is null, otherwise the number of entries, so the XAML can bind to a
        /// count without null checks.
        /// </summary>
        public int StopsCount
        {
            get
            {
                if (Stops == null)
                {
                    return 0;
                }

                return Stops.Count();
            }
        }

        /// <summary>
        /// Flips ShowStops, which raises its change notification so the bound view expands or
        /// collapses the stops list.
        /// </summary>
        public ICommand ToggleStops => new Command(async () =>
        {
            ShowStops = !ShowStops;
        });

        public static async void OnDepartureTimePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {

            var obj = (BookingSummary)bindable;
            obj.DepartureTime = (DateTime)newValue;
        }
        public static async void OnArrivalTimePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {

            var obj = (BookingSummary)bindable;
            obj.ArrivalTime = (DateTime)newValue;
        }
        public static async void OnOriginPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {

            var obj = (BookingSummary)bindable;
            obj.Origin = (BusStopViewModel)newValue;
        }
        public static async void OnDestinationPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {

            var obj = (BookingSummary)bindable;
            obj.Destination = (BusStopViewModel)newValue;
        }
        /// <summary>
        /// Casts newValue and assigns it through the CLR setter, so ShowStops and StopsCount follow
        /// the new list; a null list gives a StopsCount of 0.
        /// </summary>
        public static async void OnStopsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {

            var obj = (BookingSummary)bindable;
            obj.Stops = (List<JourneyPatternModel>)newValue;
        }
        
        public BookingSummary()
        {
            InitializeComponent();

        }
    }
}
