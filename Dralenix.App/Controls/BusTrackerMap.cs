using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Dralenix.App.Controls
{
    /// <summary>
    /// A map showing a route (<see cref="RouteCoordinates"/>), live buses, journey start and end pins and bus
    /// stops. The platform renderer draws the route and picks each pin's icon.
    /// </summary>
    public class BusTrackerMap : Map
    {
        public static readonly BindableProperty RouteCoordinatesProperty =
            BindableProperty.Create(nameof(RouteCoordinates), typeof(ObservableCollection<WaypointGroup>), typeof(BusTrackerMap), null);

        public static readonly BindableProperty BusLocationsProperty =
            BindableProperty.Create(nameof(BusLocations), typeof(List<BusPin>), typeof(BusTrackerMap), null);

        public static readonly BindableProperty StartEndProperty =
            BindableProperty.Create(nameof(StartEnd), typeof(List<JourneyPin>), typeof(BusTrackerMap), null);

        public static readonly BindableProperty BusStopsProperty =
            BindableProperty.Create(nameof(BusStops), typeof(List<BusStopPin>), typeof(BusTrackerMap), null);

        public static readonly BindableProperty ExtraDistanceOnZoomProperty =
            BindableProperty.Create(nameof(ExtraDistanceOnZoom), typeof(double), typeof(BusTrackerMap), 0d);

        public static readonly BindableProperty OffsetCentreProperty =
            BindableProperty.Create(nameof(OffsetCentre), typeof(Tuple<float, float>), typeof(BusTrackerMap), Tuple.Create(0f, 0f));

        /// <summary>
        /// The route lines, one per group.
        /// </summary>
        public ObservableCollection<WaypointGroup> RouteCoordinates
        {
            get => (ObservableCollection<WaypointGroup>)GetValue(RouteCoordinatesProperty);
            set => SetValue(RouteCoordinatesProperty, value);
        }

        public List<BusPin> BusLocations
        {
            get => (List<BusPin>)GetValue(BusLocationsProperty);
            set => SetValue(BusLocationsProperty, value);
        }

        public List<JourneyPin> StartEnd
        {
            get => (List<JourneyPin>)GetValue(StartEndProperty);
            set => SetValue(StartEndProperty, value);
        }

        public List<BusStopPin> BusStops
        {
            get => (List<BusStopPin>)GetValue(BusStopsProperty);
            set => SetValue(BusStopsProperty, value);
        }

        /// <summary>
        /// Margin added around the positions when zooming to them: a share of the span (0.4 = 40% more),
        /// or the radius in miles around a single position.
        /// </summary>
        public double ExtraDistanceOnZoom
        {
            get => (double)GetValue(ExtraDistanceOnZoomProperty);
            set => SetValue(ExtraDistanceOnZoomProperty, value);
        }

        /// <summary>
        /// How far (x, y in pixels) the renderer scrolls the map once it stops moving, to keep the centre
        /// clear of a panel drawn over the map.
        /// </summary>
        public Tuple<float, float> OffsetCentre
        {
            get => (Tuple<float, float>)GetValue(OffsetCentreProperty);
            set => SetValue(OffsetCentreProperty, value);
        }

        /// <summary>
        /// Removes the pins of the given pin type (e.g. typeof(BusPin)), keeping the others.
        /// </summary>
        public void ClearPins(Type pinType)
        {
            foreach (var pin in Pins.Where(x => x.GetType() == pinType).ToList())
            {
                Pins.Remove(pin);
            }
        }

        /// <summary>
        /// Shows all the positions, with <see cref="ExtraDistanceOnZoom"/> as margin.
        /// </summary>
        public void MoveToRegionWithZoom(List<Position> positions)
        {
            if (positions == null || positions.Count == 0)
            {
                return;
            }

            var minLatitude = positions.Min(x => x.Latitude);
            var maxLatitude = positions.Max(x => x.Latitude);
            var minLongitude = positions.Min(x => x.Longitude);
            var maxLongitude = positions.Max(x => x.Longitude);
            var centre = new Position((minLatitude + maxLatitude) / 2, (minLongitude + maxLongitude) / 2);

            if (minLatitude == maxLatitude && minLongitude == maxLongitude)
            {
                var radius = ExtraDistanceOnZoom > 0 ? ExtraDistanceOnZoom : 0.1;
                MoveToRegion(MapSpan.FromCenterAndRadius(centre, Distance.FromMiles(radius)));
                return;
            }

            var zoom = 1 + ExtraDistanceOnZoom;
            MoveToRegion(new MapSpan(centre, (maxLatitude - minLatitude) * zoom, (maxLongitude - minLongitude) * zoom));
        }

        public void SetOffsetCentre(float x, float y)
        {
            OffsetCentre = Tuple.Create(x, y);
        }

        public void ResetOffsetCentre()
        {
            OffsetCentre = Tuple.Create(0f, 0f);
        }

        public void ResetOffsetCenter()
        {
            ResetOffsetCentre();
        }

        /// <summary>
        /// The drawable name of the bus icon pointing along the bearing (degrees from north), in steps of
        /// 45 degrees: "bus_marker_0" ... "bus_marker_315"; "bus_marker" when the bearing is unknown (negative).
        /// </summary>
        public static string GetBusImageWithBearing(double bearing)
        {
            if (bearing < 0 || double.IsNaN(bearing))
            {
                return "bus_marker";
            }

            var step = (int)Math.Round((bearing % 360) / 45) % 8;
            return "bus_marker_" + (step * 45);
        }
    }
}
