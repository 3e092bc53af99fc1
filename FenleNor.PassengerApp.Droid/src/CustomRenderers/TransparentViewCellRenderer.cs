/*
 * Every Xamarin.Forms ViewCell on Android renders with a transparent native background, so the
 * colour behind the list shows through.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Views;

[assembly: ExportRenderer(typeof(Xamarin.Forms.ViewCell), typeof(FenleNor.PassengerApp.Droid.CustomRenderers.TransparentViewCellRenderer))]
namespace FenleNor.PassengerApp.Droid.CustomRenderers
{
    public class TransparentViewCellRenderer : ViewCellRenderer
    {
        protected override Android.Views.View GetCellCore(Cell item, global::Android.Views.View convertView, ViewGroup parent, Context context)
        {
            var cell = base.GetCellCore(item, convertView, parent, context);

            // The null-conditional skips recolouring when the base renderer returns no view.
            cell?.SetBackgroundColor(Android.Graphics.Color.Transparent);

            return cell;
        }
    }
}
