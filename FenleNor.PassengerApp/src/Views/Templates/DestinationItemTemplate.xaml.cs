/*
 * Code-behind for a content view whose layout is declared in its paired XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Templates
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class DestinationItemTemplate : ContentView
    {
        public DestinationItemTemplate ()
        {
            // Builds the elements declared in the XAML; without this call the view stays empty.
            InitializeComponent ();
        }
    }
}
