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

    public class SearchView : LinearLayout
    {
        public SearchView(Context context) : base(context)
        {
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

        public Drawable Drawable { get; private set; }

        public void SetImageDrawable(Drawable drawable)
        {
            Drawable = drawable;
        }
    }
}
