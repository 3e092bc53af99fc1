/*
 * Code-behind for a compiled XAML view; its constructor only loads the layout, adding no logic.
 */
using Dralenix.App.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IsCacheTemplate : ContentView
    {
        public IsCacheTemplate()
        {
            InitializeComponent();
        }
    }
}
