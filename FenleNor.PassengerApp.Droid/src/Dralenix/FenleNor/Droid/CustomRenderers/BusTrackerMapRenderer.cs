/*
 * Draws a BusTrackerMap on an Android Google map, with route polylines, icons chosen by pin kind,
 * and a one-off camera offset. Attaching an element requests the native map. OnMapReady and later
 * RouteCoordinates changes both lead to DrawRouteCoordinates, which replaces the polylines tracked
 * in ThisPolyline. An OffsetCentre change arms a handler that shifts the camera once, after its
 * next move ends.
 */
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Dralenix.App.Controls;
using Dralenix.FenleNor.Droid.CustomRenderers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Maps.Android;

[assembly: ExportRenderer(typeof(BusTrackerMap), typeof(BusTrackerMapRenderer))]
namespace Dralenix.FenleNor.Droid.CustomRenderers
{
    internal class BusTrackerMapRenderer : MapRenderer
    {
        /// <summary>
        /// Last route collection read from the element. DrawRouteCoordinates reads it, so it must
        /// be assigned before each redraw.
        /// </summary>
        ObservableCollection<WaypointGroup> routeCoordinates;
        /// <summary>
        /// Polylines currently on the map, one per waypoint group, kept so the next redraw can
        /// remove them from the map.
        /// </summary>
        public List<Polyline> ThisPolyline = new List<Polyline>();
        List<BusPin> Buses;
        List<BusStopPin> BusStops;
        List<JourneyPin> StartEnd;
        public BusTrackerMapRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Maps.Map> e)
        {
            base.OnElementChanged(e);

            var oldMapView = e.OldElement as Map;
            var newMapView = e.NewElement as Map;

            if (newMapView != null)
            {
                // Requests the native GoogleMap, and OnMapReady runs once it is available; no
                // route can be drawn before then.
                Control.GetMapAsync(this);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (Control == null || Element == null)
                return;

            BusTrackerMap customMap = (BusTrackerMap)Element;

            if (e.PropertyName == BusTrackerMap.RouteCoordinatesProperty.PropertyName)
            {
                routeCoordinates = customMap.RouteCoordinates;
                DrawRouteCoordinates();
            }
            if (e.PropertyName == BusTrackerMap.BusLocationsProperty.PropertyName)
            {
            }
            if (e.PropertyName == BusTrackerMap.StartEndProperty.PropertyName)
            {
            }
            if (e.PropertyName == BusTrackerMap.BusStopsProperty.PropertyName)
            {
            }
            if (e.PropertyName == BusTrackerMap.ExtraDistanceOnZoomProperty.PropertyName)
            {
            }
            if (e.PropertyName == BusTrackerMap.OffsetCentreProperty.PropertyName)
            {
                // The handler runs when the camera next stops and then unsubscribes itself, so
                // each subscription applies the offset once.
                NativeMap.CameraIdle += NativeMap_CameraIdle;

            }
        }

        private void NativeMap_CameraIdle(object sender, EventArgs e)
        {
            BusTrackerMap customMap = (BusTrackerMap)Element;

            // ScrollBy moves the camera by screen pixels, not degrees: an offset of (0, 200) pans
            // the view 200 pixels towards the bottom of the screen.
            NativeMap.AnimateCamera(CameraUpdateFactory.ScrollBy(customMap.OffsetCentre.Item1, customMap.OffsetCentre.Item2));
            NativeMap.CameraIdle -= NativeMap_CameraIdle;
        }


        protected override void OnMapReady(GoogleMap map)
        {
            base.OnMapReady(map);
            // Redraws with the element's current route, covering any route set while NativeMap was
            // still null and so skipped by DrawRouteCoordinates.
            if (Element is BusTrackerMap customMap)
                routeCoordinates = customMap.RouteCoordinates;
            DrawRouteCoordinates();
        }

        private void DrawRouteCoordinates()
        {
            // Runs on the main thread because Google Maps objects may only be added or removed
            // there; the returned task is not awaited.
            Device.InvokeOnMainThreadAsync(() =>
            {
                if (ThisPolyline?.Count() > 0)
                {
                    ThisPolyline.ForEach(x =>
                    {
                        x.Remove();
                    });
                    ThisPolyline.Clear();
                }

                if (routeCoordinates != null && NativeMap != null)
                {
                    foreach (var waypointGroup in routeCoordinates)
                    {
                        var options = new PolylineOptions();
                        // Colour is a string in the form Android's ParseColor takes, such as
                        // "#FF0000", or "#80FF0000" with alpha.
                        options.InvokeColor(Android.Graphics.Color.ParseColor(waypointGroup.Colour)); 
                        options.InvokeEndCap(new RoundCap());

                        for (int i = 0; i < waypointGroup?.Count; i++)
                        {
                            options.Add(new LatLng(waypointGroup[i].Latitude, waypointGroup[i].Longitude));
                        }

                        ThisPolyline.Add(NativeMap.AddPolyline(options));
                    }
                }
            });
        }

        /// <summary>
        /// Pin kinds are tested in order: bus, journey, bus stop; any other pin gets only its
        /// position and the default icon. The z-indexes keep buses (2) above journey pins and start
        /// stops (1), which sit above other stops (0).
        /// </summary>
        protected override MarkerOptions CreateMarker(Pin pin)
        {
            var markerOptions = new MarkerOptions();
            markerOptions.SetPosition(new LatLng(pin.Position.Latitude, pin.Position.Longitude));

            if (pin is BusPin busPin)
            {
                var drawableName = BusTrackerMap.GetBusImageWithBearing(busPin.Bearing);
                // GetIdentifier resolves a drawable by name at run time and returns 0 when the
                // package has no such resource.
                var drawableId = Resources.GetIdentifier(drawableName, "drawable", GetPackageName());
                markerOptions.SetIcon(BitmapDescriptorFactory.FromResource(drawableId));
                markerOptions.Anchor(0.5f, 0.5f);
                markerOptions.InvokeZIndex(2f);
                return markerOptions;
            }

            if (pin is JourneyPin journeyPin)
            {
                // Format "g" gives the enum member name, so a member named Start would look up
                // "tooltip_start"; a value with no named member gives its digits instead.
                var drawableName = "tooltip_" + $"{journeyPin.Type:g}".ToLower();
                var drawableId = Resources.GetIdentifier(drawableName, "drawable", GetPackageName());
                markerOptions.SetIcon(BitmapDescriptorFactory.FromResource(drawableId));
                markerOptions.Anchor(0.5f, 1f);
                markerOptions.InvokeZIndex(1);
                return markerOptions;
            }

            if (pin is BusStopPin busStopPin)
            {
                // Start stops get the larger 32 icon, anchored at its bottom centre and drawn
                // above other stops, which use the 16 icon centred on the point.
                var drawableName = busStopPin.Type == BusStopPinType.Start ? "busstop_32_primary" : "busstop_16_primary";
                var drawableId = Resources.GetIdentifier(drawableName, "drawable", GetPackageName());
                markerOptions.SetIcon(BitmapDescriptorFactory.FromResource(drawableId));
                markerOptions.Anchor(0.5f, busStopPin.Type == BusStopPinType.Start ? 1f : 0.5f);
                markerOptions.InvokeZIndex(busStopPin.Type == BusStopPinType.Start ? 1 : 0);
                return markerOptions;
            }

            return markerOptions;
        }

        public Android.Views.View GetInfoWindow(Marker marker)
        {
            return null;
        }
        public string GetPackageName()
        {
            Android.Content.Context context = global::Android.App.Application.Context;
            return context.PackageName;
        }

        /// <summary>
        /// Adapts GoogleMap camera animation callbacks to .NET events: OnFinish raises Finishing
        /// and OnCancel raises Cancelled, each only when handlers are attached.
        /// </summary>
        public class MoveCallback : Java.Lang.Object, GoogleMap.ICancelableCallback
        {
            public event EventHandler Finishing;

            public event EventHandler Cancelled;

            public void OnCancel()
            {
                OnCancel(EventArgs.Empty);
            }

            public void OnFinish()
            {
                OnFinishing(EventArgs.Empty);
            }

            protected virtual void OnFinishing(EventArgs e)
            {
                Finishing?.Invoke(this, e);
            }

            protected virtual void OnCancel(EventArgs e)
            {
                Cancelled?.Invoke(this, e);
            }
        }
    }
}
