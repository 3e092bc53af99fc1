/*
 * A Xamarin.Forms content view whose layout comes from XAML compiled at build time.
 */
namespace FenleNor.PassengerApp.Views.Templates {
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class DepartureCellTemplate : global::Xamarin.Forms.ContentView {
        public DepartureCellTemplate() {
            // Creates the child elements declared in the paired XAML.
            InitializeComponent();
        }
    }
}
