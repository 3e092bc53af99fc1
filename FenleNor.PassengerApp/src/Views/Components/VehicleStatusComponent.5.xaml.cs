/*
 * Loads the XAML layout, then gives metroBarView a template that shows each item as a centered
 * 50×50 CachedImage whose Source is the item itself.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FenleNor.PassengerApp.Controllers;
using Humanizer;
using FFImageLoading.Forms;

namespace FenleNor.PassengerApp.Views.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehicleStatusComponent : Grid
    {
        public VehicleStatusComponent()
        {
            // Must run first so metroBarView exists before its template is set.
            InitializeComponent();
            metroBarView.ItemTemplate = new DataTemplate(() =>
            {
                var view = new CachedImage();
                view.VerticalOptions = LayoutOptions.Center;
                view.HorizontalOptions = LayoutOptions.Center;
                view.HeightRequest = 50;
                view.WidthRequest = 50;

                // Binding path "." binds to the whole item, so each item must work as an image
                // source.
                view.SetBinding(CachedImage.SourceProperty, new Binding("."));
                return view;
            });
        }
    }
}
