/*
 * Code-behind for an order detail page whose compiled XAML binds to the supplied view model.
 */
using FenleNor.PassengerApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrderDetailPage : ContentPage
    {
        OrderDetailViewModel ViewModel => (OrderDetailViewModel)BindingContext;

        public OrderDetailPage(OrderDetailViewModel vm)
        {
            // Set before InitializeComponent, so XAML bindings resolve against the view model once
            // created.
            BindingContext = vm;

            InitializeComponent();
        }
    }
}
