/*
 * Code-behind for a Xamarin.Forms content view whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace FenleNor.PassengerApp.Views.Templates {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivatedBookedTickets : global::Xamarin.Forms.ContentView {
        
        public ActivatedBookedTickets() {
            // Builds the elements declared in the paired XAML.
            this.InitializeComponent();
        }
    }
}
