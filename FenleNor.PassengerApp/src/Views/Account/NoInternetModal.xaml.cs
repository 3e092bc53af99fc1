/*
 * Modal page shown while the device has no connection, bound to a plain BaseViewModelExtendable
 * that is used only for its IsBusy flag. Cancel closes the modal only when App.IsConnected is
 * true, while Close pops it regardless. Both handlers check that the modal stack is not empty
 * before popping.
 */
using Dralenix.App.ViewModels;
using Dralenix.App.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoInternetModal : ContentPage
    {
        public NoInternetModal()
        {
            BindingContext = new BaseViewModelExtendable();
            InitializeComponent();
        }

        private async void Cancel_Clicked(object sender, System.EventArgs e)
        {
            ((BaseViewModelExtendable)BindingContext).IsBusy = true;
            if (App.IsConnected)
                if (Navigation.ModalStack.Count > 0)
                {
                    await Navigation.PopModalAsync();
                }
            ((BaseViewModelExtendable)BindingContext).IsBusy = false;
        }

        private async void Close_Clicked(object sender, System.EventArgs e)
        {
            if (Navigation.ModalStack.Count > 0)
            {
                await Navigation.PopModalAsync();
            }
        }
    }
}
