/*
 * Modal page that, when given a stop name, binds a view model carrying that name, and whose cancel
 * handler closes the top modal page if one is open.
 */
using Dralenix.App.ViewModels.Travel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TelraVoModal : ContentPage
    {
        private bool fromPaymentConfirmation;
        private TelraVoModalViewModel ViewModel => (TelraVoModalViewModel)BindingContext;

        public TelraVoModal()
        {
            InitializeComponent();
        }

        public TelraVoModal(string stopName)
        {
            // The view model is assigned before the XAML loads.
            BindingContext = new TelraVoModalViewModel { Name = stopName };
            InitializeComponent();
        }

        private async void Cancel_Clicked(object sender, System.EventArgs e)
        {
            // Pops only when a modal page is open; otherwise the tap does nothing.
            if (Navigation.ModalStack.Count > 0)
            {
                await Navigation.PopModalAsync();
            }

        }
    }
}
