/*
 * Shows a password reset page whose XAML controls bind to a ResetPasswordViewModel built from a
 * token and user id.
 */
using FenleNor.PassengerApp.ViewModels.Account;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Account
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPasswordView : ContentPage
    {
        public ResetPasswordView()
        {
            InitializeComponent();
            BindingContext = new ResetPasswordViewModel("token", "test@company.example");
        }

        public ResetPasswordView(string token, string userId)
        {
            InitializeComponent();
            // The token and user id go to the view model unchanged, with no checks on this page.
            BindingContext = new ResetPasswordViewModel(token, userId);
        }
    }
}
