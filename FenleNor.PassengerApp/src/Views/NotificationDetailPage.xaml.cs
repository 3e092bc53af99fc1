/*
 * Displays a notification's message as HTML and, given a follow-up page, pushes that page onto the
 * navigation stack via a bindable command; the view model, as binding context, holds that page.
 */
using FenleNor.PassengerApp.ViewModels.Notifications;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationDetailPage : ContentPage
    {
        NotificationDetailViewModel ViewModel => (NotificationDetailViewModel)BindingContext;

        public NotificationDetailPage(NotificationDetailViewModel vm)
        {
            BindingContext = vm;
            InitializeComponent();
            // A null Content yields a null message here rather than an exception.
            UpdateContent.Source = HtmlContent.Source(vm.Content?.Message);
        }

        public NotificationDetailPage(NotificationDetailViewModel vm, ContentPage page) : this(vm)
        {
            // The chained constructor has already set BindingContext, so the ViewModel cast works.
            ViewModel.ActionPage = page;
        }

        public System.Windows.Input.ICommand GotoActionCommand => new Command(async () => await GotoActionCommandAsync());
        private async System.Threading.Tasks.Task GotoActionCommandAsync()
        {
            await Navigation.PushAsync(ViewModel.ActionPage); 
        }
    }
}
