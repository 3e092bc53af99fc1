// Stands in for Mono.Android's Android.Views: View, ViewGroup and the activity's Window.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;

namespace Android.Views
{
    /// <summary>
    /// A native view. The stand-in device draws nothing, so views keep only what the code sets (a null background
    /// colour is the theme's).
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

        public int Id { get; set; }

        public int? BackgroundColor { get; private set; }

        public void SetBackgroundColor(Android.Graphics.Color color)
        {
            BackgroundColor = color;
        }

        /// <summary>
        /// This view or the first view inside it with the id; null when none has it.
        /// </summary>
        public View FindViewById(int id) => id == 0 ? null : FindViewTraversal(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;
    }

    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public void AddView(View child) => children.Add(child);

        internal override View FindViewTraversal(int id)
        {
            var found = base.FindViewTraversal(id);
            for (var i = 0; found == null && i < children.Count; i++)
                found = children[i].FindViewTraversal(id);
            return found;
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
