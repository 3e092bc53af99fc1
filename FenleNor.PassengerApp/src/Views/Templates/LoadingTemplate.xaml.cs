/*
 * Code-behind for a XAML-compiled content view whose constructor builds its visual tree from the
 * paired markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Dralenix.App.Resources;

namespace FenleNor.PassengerApp.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingTemplate : ContentView
    {
        public LoadingTemplate()
        {
            InitializeComponent();
        }
    }
}
