// Stands in for Mono.Android's Android.Widget: the native widgets the effects reach for.
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Widget
{
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }
    }

    /// <summary>
    /// A search field as Android lays it out: the magnifier icon, then the plate holding the text field and the
    /// close (clear) button, each with its framework id.
    /// </summary>
    public class SearchView : LinearLayout
    {
        public SearchView(Context context) : base(context)
        {
            var resources = context.Resources;
            AddView(new ImageView(context) { Id = resources.GetIdentifier("android:id/search_mag_icon", null, null), Drawable = new Drawable() });
            var plate = new LinearLayout(context) { Id = resources.GetIdentifier("android:id/search_plate", null, null) };
            plate.AddView(new EditText(context) { Id = resources.GetIdentifier("android:id/search_src_text", null, null) });
            plate.AddView(new ImageView(context) { Id = resources.GetIdentifier("android:id/search_close_btn", null, null), Drawable = new Drawable() });
            AddView(plate);
        }
    }

    public class EditText : View
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public Drawable Drawable { get; internal set; }

        public void SetImageDrawable(Drawable drawable)
        {
            Drawable = drawable;
        }
    }
}
