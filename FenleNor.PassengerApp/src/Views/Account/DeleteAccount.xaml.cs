/*
 * Hosts the account-deletion screen: it binds a new DeleteAccountViewModel, shows modals for error
 * and success messages received while visible, and sizes the animation from the text height.
 * Handlers are added in OnAppearing and removed in OnDisappearing under the same subscriber key
 * and message names, so each appearance leaves one handler per message.
 */
using Dralenix.App.Resources;
using FenleNor.PassengerApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeleteAccount : ContentPage
    {
        DeleteAccountViewModel ViewModel => (DeleteAccountViewModel)BindingContext;

        public DeleteAccount()
        {
            // Set before InitializeComponent so the XAML bindings resolve against this context as
            // the page is built.
            BindingContext = new DeleteAccountViewModel ();

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            MessagingCenter.Subscribe<string, System.Tuple<string, string>>("DeleteAccountViewModel", "Error", async (sender, msg) => { await Modal.MessageWithClose(msg.Item1, msg.Item2, "OK"); });
            // The callback in Item3 runs only after the success modal has been awaited.
            MessagingCenter.Subscribe<string, System.Tuple<string, string, System.Action>>("DeleteAccountViewModel", "Success", async (sender, msg) => { await Modal.SuccessWithClose(msg.Item1, msg.Item2, "OK"); msg.Item3.Invoke(); });
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<string, System.Tuple<string, string>>("DeleteAccountViewModel", "Error");
            MessagingCenter.Unsubscribe<string, System.Tuple<string, string, System.Action>>("DeleteAccountViewModel", "Success");
            base.OnDisappearing();
        }

        void textBlock_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Xamarin.Forms.Layout.HeightProperty.PropertyName)
            {
                if (animation.Height <= 0)
                {
                    // Only applied while the animation has no height; a page height of 800 and
                    // text height of 150 gives 500.
                    animation.HeightRequest = currentPage.Height - (textBlock.Height * 2);
                }
            }
        }
    }
}
