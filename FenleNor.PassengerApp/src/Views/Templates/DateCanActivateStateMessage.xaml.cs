/*
 * A reusable Xamarin.Forms view whose content comes from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DateCanActivateStateMessage : ContentView
    {
        public DateCanActivateStateMessage()
        {
            // Builds the children declared in XAML; without this call the view renders empty.
            InitializeComponent();
        }
    }
}
