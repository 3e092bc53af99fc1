// Stands in for Xamarin.Forms.Maps.Android.MapRenderer: renders a Xamarin.Forms Map with a Google MapView. As the
// platform's renderer does, it asks for the map when it gets its element, and once the map is ready it shows the
// map type, traffic and the user, moves the camera to the map's region and draws a marker for each pin (made by
// CreateMarker); it then follows the pins added and removed, the region moves and the marker taps (to the pin).
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms.Maps.Android
{
    public class MapRenderer : ViewRenderer<Map, MapView>, IOnMapReadyCallback
    {
        readonly Dictionary<Pin, Marker> markers = new Dictionary<Pin, Marker>();

        public MapRenderer(Context context) : base(context)
        {
        }

        protected GoogleMap NativeMap;

        protected override void OnElementChanged(ElementChangedEventArgs<Map> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
                e.OldElement.Pins.CollectionChanged -= OnPinsCollectionChanged;
            if (e.NewElement != null)
            {
                // Only the MapView is created here, whereas the Xamarin.Forms renderer also calls
                // the MapView's OnCreate and OnResume.
                if (Control == null)
                    SetNativeControl(new MapView(Context));
                Control.GetMapAsync(this);
                e.NewElement.Pins.CollectionChanged += OnPinsCollectionChanged;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (NativeMap == null || Element == null)
                return;
            if (e.PropertyName == nameof(Map.VisibleRegion))
                MoveToRegion(Element.VisibleRegion);
            else if (e.PropertyName == Map.MapTypeProperty.PropertyName || e.PropertyName == Map.TrafficEnabledProperty.PropertyName || e.PropertyName == Map.IsShowingUserProperty.PropertyName)
                ShowSettings();
        }

        void IOnMapReadyCallback.OnMapReady(GoogleMap map)
        {
            if (Element == null)
                return;
            NativeMap = map;
            OnMapReady(map);
        }

        protected virtual void OnMapReady(GoogleMap map)
        {
            if (map == null)
                return;
            map.MarkerClick -= OnMarkerClick;
            // Marker taps are the only map event handled here, whereas the Xamarin.Forms renderer
            // also handles map clicks, info window clicks and camera moves, and a camera move
            // updates the map's VisibleRegion.
            map.MarkerClick += OnMarkerClick;
            ShowSettings();
            if (Element.VisibleRegion != null)
                MoveToRegion(Element.VisibleRegion);
            OnPinsCollectionChanged(Element.Pins, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected virtual MarkerOptions CreateMarker(Pin pin)
        {
            return new MarkerOptions().SetPosition(new LatLng(pin.Position.Latitude, pin.Position.Longitude)).SetTitle(pin.Label).SetSnippet(pin.Address);
        }

        void ShowSettings()
        {
            NativeMap.MapType = Element.MapType == MapType.Satellite ? 2 : Element.MapType == MapType.Hybrid ? 4 : 1;
            NativeMap.TrafficEnabled = Element.TrafficEnabled;
            NativeMap.MyLocationEnabled = Element.IsShowingUser;
        }

        void MoveToRegion(MapSpan span)
        {
            var southwest = new LatLng(span.Center.Latitude - span.LatitudeDegrees / 2, span.Center.Longitude - span.LongitudeDegrees / 2);
            var northeast = new LatLng(span.Center.Latitude + span.LatitudeDegrees / 2, span.Center.Longitude + span.LongitudeDegrees / 2);
            NativeMap.AnimateCamera(CameraUpdateFactory.NewLatLngBounds(new LatLngBounds(southwest, northeast), 0));
        }

        void OnPinsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (NativeMap == null)
                return;
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (var marker in markers.Values)
                    marker.Remove();
                markers.Clear();
                AddMarkers(Element.Pins);
                return;
            }
            foreach (var pin in e.OldItems?.OfType<Pin>() ?? Enumerable.Empty<Pin>())
            {
                if (markers.TryGetValue(pin, out var marker))
                {
                    marker.Remove();
                    markers.Remove(pin);
                }
            }
            AddMarkers(e.NewItems?.OfType<Pin>() ?? Enumerable.Empty<Pin>());
        }

        void AddMarkers(IEnumerable<Pin> pins)
        {
            foreach (var pin in pins.ToList())
                markers[pin] = NativeMap.AddMarker(CreateMarker(pin));
        }

        /// <summary>
        /// A tapped marker goes to its pin; the info window opens unless the pin's handler asked to hide it.
        /// </summary>
        void OnMarkerClick(object sender, GoogleMap.MarkerClickEventArgs e)
        {
            var pin = markers.FirstOrDefault(m => m.Value == e.Marker).Key;
            if (pin == null)
                return;
            e.Handled = pin.SendMarkerClick();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (Element != null)
                    Element.Pins.CollectionChanged -= OnPinsCollectionChanged;
                if (NativeMap != null)
                    NativeMap.MarkerClick -= OnMarkerClick;
            }
            base.Dispose(disposing);
        }
    }
}
