// Stands in for Google Play services: Android.Gms.Maps (+ .Model) for the map, and Android.Gms.Tasks /
// Android.Gms.Extensions for its asynchronous results. No map is drawn; the map keeps what is drawn on it (polylines,
// markers, the camera) for the device's screen and the tests to read.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Gms.Maps
{
    using Android.Gms.Maps.Model;

    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public sealed class CameraUpdate : Java.Lang.Object
    {
        internal float ScrollX;
        internal float ScrollY;
        internal LatLngBounds Bounds;
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate ScrollBy(float xPixel, float yPixel) => new CameraUpdate { ScrollX = xPixel, ScrollY = yPixel };

        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new CameraUpdate { Bounds = bounds };
    }

    /// <summary>
    /// The Google map: keeps its polylines and markers and where the camera points. A camera move ends on the next
    /// turn of the main thread, raising CameraIdle then, as the map does once it stops moving.
    /// </summary>
    public sealed class GoogleMap : Java.Lang.Object
    {
        int markerIds;

        public List<Polyline> Polylines { get; } = new List<Polyline>();

        public List<Marker> Markers { get; } = new List<Marker>();

        /// <summary>
        /// The centre of the map; null until the camera first moves.
        /// </summary>
        public LatLng CameraTarget { get; private set; }

        /// <summary>
        /// The pixels the camera was last scrolled by (x, y).
        /// </summary>
        public (float X, float Y) LastScroll { get; private set; }

        public int MapType { get; set; }

        public bool TrafficEnabled { get; set; }

        public bool MyLocationEnabled { get; set; }

        public event EventHandler CameraIdle;

        public event EventHandler<MarkerClickEventArgs> MarkerClick;

        public void AnimateCamera(CameraUpdate update)
        {
            MoveCamera(update);
        }

        public void MoveCamera(CameraUpdate update)
        {
            if (update.Bounds != null)
                CameraTarget = update.Bounds.Center;
            else
                LastScroll = (update.ScrollX, update.ScrollY);
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => CameraIdle?.Invoke(this, EventArgs.Empty));
        }

        public Polyline AddPolyline(PolylineOptions options)
        {
            var polyline = new Polyline(this, options);
            Polylines.Add(polyline);
            return polyline;
        }

        public Marker AddMarker(MarkerOptions options)
        {
            var marker = new Marker(this, "m" + markerIds++, options);
            Markers.Add(marker);
            return marker;
        }

        /// <summary>
        /// A touch on a marker (the device's screen): MarkerClick runs; unless a handler handled it, the marker's
        /// info window opens.
        /// </summary>
        public void ClickMarker(Marker marker)
        {
            var args = new MarkerClickEventArgs(marker);
            MarkerClick?.Invoke(this, args);
            if (!args.Handled)
                marker.ShowInfoWindow();
        }

        public sealed class MarkerClickEventArgs : EventArgs
        {
            public MarkerClickEventArgs(Marker marker)
            {
                Marker = marker;
            }

            public Marker Marker { get; }

            public bool Handled { get; set; }
        }

        public interface ICancelableCallback
        {
            void OnCancel();

            void OnFinish();
        }
    }

    public class MapView : Android.Views.ViewGroup
    {
        public MapView(Context context) : base(context)
        {
        }

        /// <summary>
        /// The stand-in's own: the map this view shows, for the device's screen and the tests.
        /// </summary>
        public GoogleMap Map { get; } = new GoogleMap();

        /// <summary>
        /// The map is ready on the next turn of the main thread, as Play services calls back once it has loaded.
        /// </summary>
        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => callback.OnMapReady(Map));
        }
    }
}

namespace Android.Gms.Maps.Model
{
    public sealed class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public class Cap : Java.Lang.Object
    {
    }

    public sealed class RoundCap : Cap
    {
    }

    public sealed class PolylineOptions : Java.Lang.Object
    {
        public List<LatLng> Points { get; } = new List<LatLng>();

        public int Color { get; private set; }

        public PolylineOptions InvokeColor(int color)
        {
            Color = color;
            return this;
        }

        public PolylineOptions InvokeEndCap(Cap cap) => this;

        public PolylineOptions Add(params LatLng[] points)
        {
            Points.AddRange(points);
            return this;
        }
    }

    public sealed class Polyline : Java.Lang.Object
    {
        readonly Android.Gms.Maps.GoogleMap map;

        internal Polyline(Android.Gms.Maps.GoogleMap map, PolylineOptions options)
        {
            this.map = map;
            Options = options;
        }

        public PolylineOptions Options { get; }

        public void Remove()
        {
            map.Polylines.Remove(this);
        }
    }

    public sealed class LatLngBounds : Java.Lang.Object
    {
        public LatLngBounds(LatLng southwest, LatLng northeast)
        {
            Southwest = southwest;
            Northeast = northeast;
        }

        public LatLng Southwest { get; }

        public LatLng Northeast { get; }

        public LatLng Center => new LatLng((Southwest.Latitude + Northeast.Latitude) / 2, (Southwest.Longitude + Northeast.Longitude) / 2);
    }

    /// <summary>
    /// A marker's image: the drawable resource it was made from (0 for the default marker).
    /// </summary>
    public sealed class BitmapDescriptor : Java.Lang.Object
    {
        public int ResourceId { get; internal set; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor { ResourceId = resourceId };
    }

    /// <summary>
    /// A marker drawn on the map, as its options made it.
    /// </summary>
    public sealed class Marker : Java.Lang.Object
    {
        readonly Android.Gms.Maps.GoogleMap map;

        internal Marker(Android.Gms.Maps.GoogleMap map, string id, MarkerOptions options)
        {
            this.map = map;
            Id = id;
            Options = options;
        }

        public string Id { get; }

        public MarkerOptions Options { get; }

        public LatLng Position => Options.Position;

        public string Title => Options.Title;

        public bool IsInfoWindowShown { get; private set; }

        public void ShowInfoWindow()
        {
            IsInfoWindowShown = true;
        }

        public void Remove()
        {
            map.Markers.Remove(this);
        }
    }

    public sealed class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }

        public string Title { get; private set; }

        public string Snippet { get; private set; }

        public BitmapDescriptor Icon { get; private set; }

        public (float U, float V) AnchorPoint { get; private set; } = (0.5f, 1f);

        public float ZIndex { get; private set; }

        public MarkerOptions SetPosition(LatLng position)
        {
            Position = position;
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public MarkerOptions SetSnippet(string snippet)
        {
            Snippet = snippet;
            return this;
        }

        public MarkerOptions SetIcon(BitmapDescriptor icon)
        {
            Icon = icon;
            return this;
        }

        public MarkerOptions Anchor(float u, float v)
        {
            AnchorPoint = (u, v);
            return this;
        }

        public MarkerOptions InvokeZIndex(float zIndex)
        {
            ZIndex = zIndex;
            return this;
        }
    }
}

namespace Android.Gms.Tasks
{
    public interface IOnCompleteListener
    {
        void OnComplete(Task task);
    }

    /// <summary>
    /// A Play services result that completes later. Listeners run on the device's main thread.
    /// </summary>
    public abstract class Task : Java.Lang.Object
    {
        internal readonly System.Threading.Tasks.TaskCompletionSource<Java.Lang.Object> Completion =
            new System.Threading.Tasks.TaskCompletionSource<Java.Lang.Object>(System.Threading.Tasks.TaskCreationOptions.RunContinuationsAsynchronously);

        public bool IsSuccessful => Completion.Task.Status == System.Threading.Tasks.TaskStatus.RanToCompletion;

        public Java.Lang.Object Result => Completion.Task.Result;

        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            Completion.Task.ContinueWith(_ => Xamarin.Forms.Device.BeginInvokeOnMainThread(() => listener.OnComplete(this)));
            return this;
        }
    }

    /// <summary>
    /// A Play services result that is already known.
    /// </summary>
    internal sealed class CompletedTask : Task
    {
        public CompletedTask(Java.Lang.Object result)
        {
            Completion.SetResult(result);
        }
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        /// <summary>
        /// Lets code await a Play services result.
        /// </summary>
        public static System.Runtime.CompilerServices.TaskAwaiter<Java.Lang.Object> GetAwaiter(this Android.Gms.Tasks.Task task)
        {
            return task.Completion.Task.GetAwaiter();
        }
    }
}
