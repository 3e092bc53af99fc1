// Stands in for Mono.Android's Android.Views: View, ViewGroup and the activity's Window.
using System;
using Android.Content;
using Android.Content.Res;

namespace Android.Views
{
    /// <summary>
    /// A native view. The stand-in device draws nothing, so views keep only what the code sets.
    /// </summary>
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public Resources Resources => new Resources();

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public int BackgroundColor { get; private set; }

        public void SetBackgroundColor(Android.Graphics.Color color)
        {
            BackgroundColor = color;
        }

        /// <summary>
        /// No child views have ids here, so nothing is found.
        /// </summary>
        public View FindViewById(int id) => null;

        public T FindViewById<T>(int id) where T : View => null;
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context)
        {
        }

        public class LayoutParams : Java.Lang.Object
        {
            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }
    }

    [Flags]
    public enum WindowManagerFlags
    {
        Secure = 0x2000,
    }

    /// <summary>
    /// The activity's window and its flags (Secure blocks screenshots).
    /// </summary>
    public class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; }

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask)
        {
            Flags = (Flags & ~mask) | (flags & mask);
        }

        public void ClearFlags(WindowManagerFlags flags)
        {
            Flags &= ~flags;
        }
    }
}
