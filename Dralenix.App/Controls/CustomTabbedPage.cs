using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace Dralenix.App.Controls
{
    /// <summary>
    /// A TabbedPage whose tabs can sit at the top (<see cref="IsTop"/>) and look the same on every
    /// platform (<see cref="EmulateAndroid"/>).
    /// </summary>
    public class CustomTabbedPage : Xamarin.Forms.TabbedPage
    {
        public static readonly BindableProperty EmulateAndroidProperty =
            BindableProperty.Create(nameof(EmulateAndroid), typeof(bool), typeof(CustomTabbedPage), false);

        public static readonly BindableProperty IsTopProperty =
            BindableProperty.Create(nameof(IsTop), typeof(bool), typeof(CustomTabbedPage), false, propertyChanged: OnIsTopChanged);

        /// <summary>
        /// Draw the tabs Android-style (text tabs under the title bar) on other platforms too.
        /// </summary>
        public bool EmulateAndroid
        {
            get => (bool)GetValue(EmulateAndroidProperty);
            set => SetValue(EmulateAndroidProperty, value);
        }

        /// <summary>
        /// Tabs at the top of the page rather than at the bottom.
        /// </summary>
        public bool IsTop
        {
            get => (bool)GetValue(IsTopProperty);
            set => SetValue(IsTopProperty, value);
        }

        private static void OnIsTopChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var page = (CustomTabbedPage)bindable;
            page.On<Android>().SetToolbarPlacement((bool)newValue ? ToolbarPlacement.Top : ToolbarPlacement.Bottom);
        }
    }
}
