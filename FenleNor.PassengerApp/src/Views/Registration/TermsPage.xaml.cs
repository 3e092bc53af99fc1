using FenleNor.PassengerApp.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Registration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TermsPage : ContentPage
    {
        /// <summary>
        /// Casts BindingContext on every read, so it throws InvalidCastException if the context is
        /// replaced with another type.
        /// </summary>
        private ExtraTermsDetailsViewModel ViewModel => (ExtraTermsDetailsViewModel)BindingContext;

        public TermsPage()
        {
            // Set before InitializeComponent so the XAML bindings attach to this view model as
            // soon as they are created.
            this.BindingContext = new ExtraTermsDetailsViewModel();
            InitializeComponent();
        }
    }
}
