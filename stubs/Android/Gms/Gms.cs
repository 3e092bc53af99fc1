// Stands in for Google Play services: Android.Gms.Maps (+ .Model) for the map, and Android.Gms.Tasks /
// Android.Gms.Extensions for its asynchronous results. No map is drawn; the map keeps what is added to it.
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
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate ScrollBy(float xPixel, float yPixel) => new CameraUpdate { ScrollX = xPixel, ScrollY = yPixel };
    }

    /// <summary>
    /// The Google map: keeps its polylines; camera moves end at once (raising CameraIdle).
    /// </summary>
    public sealed class GoogleMap : Java.Lang.Object
    {
        public List<Polyline> Polylines { get; } = new List<Polyline>();

        public event EventHandler CameraIdle;

        public void AnimateCamera(CameraUpdate update)
        {
            CameraIdle?.Invoke(this, EventArgs.Empty);
        }

        public Polyline AddPolyline(PolylineOptions options)
        {
            var polyline = new Polyline(this, options);
            Polylines.Add(polyline);
            return polyline;
        }

        public interface ICancelableCallback
        {
            void OnCancel();

            void OnFinish();
        }
    }

    public class MapView : Android.Views.ViewGroup
    {
        readonly GoogleMap map = new GoogleMap();

        public MapView(Context context) : base(context)
        {
        }

        /// <summary>
        /// The map is ready at once on the stand-in device.
        /// </summary>
        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            callback.OnMapReady(map);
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

    public sealed class BitmapDescriptor : Java.Lang.Object
    {
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor();
    }

    public sealed class Marker : Java.Lang.Object
    {
    }

    public sealed class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }

        public MarkerOptions SetPosition(LatLng position)
        {
            Position = position;
            return this;
        }

        public MarkerOptions SetIcon(BitmapDescriptor icon) => this;

        public MarkerOptions Anchor(float u, float v) => this;

        public MarkerOptions InvokeZIndex(float zIndex) => this;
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
