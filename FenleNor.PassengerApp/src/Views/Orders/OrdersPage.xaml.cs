/*
 * Shows the recent orders page: the constructor attaches a view model flagged as loading, and the
 * first appearance fetches items and then clears the flag.
 */
using System;
using FenleNor.PassengerApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Orders
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OrdersPage : ContentPage
    {
        private OrdersViewModel ViewModel => (OrdersViewModel) BindingContext;

        public OrdersPage()
        {
            Title = "Recent Orders";
            
            BindingContext = new OrdersViewModel
            {
                IsLoading = true
            };

            InitializeComponent();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The flag is cleared after the first appearance, so returning to the page does not
            // fetch again.
            if (ViewModel.IsLoading)
            {
                await ViewModel.GetMoreItemsCommandAsync();
            }
            
            ViewModel.IsLoading = false;
        }
    }
}
