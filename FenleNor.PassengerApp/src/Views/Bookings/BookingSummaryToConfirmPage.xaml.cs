/*
 * Shows a list of booking summaries for confirmation, building its own view model from the list
 * passed in and reading it back through a typed accessor over BindingContext.
 */
using Dralenix.App.Resources;
using FenleNor.PassengerApp.Views.Components;
using FenleNor.PassengerApp.Views.Templates;
using System.Collections.Generic;
using FenleNor.PassengerApp.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Bookings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingSummaryToConfirmPage : ContentPage
    {
        /// <summary>
        /// The cast throws if BindingContext is later set to another type.
        /// </summary>
        private BookingSummaryToConfirmViewModel ViewModel => (BookingSummaryToConfirmViewModel)BindingContext;
        
        public BookingSummaryToConfirmPage(List<BookingSummaryModel> bookingsSummary)
        {
            InitializeComponent();

            // Loading is off because the items are supplied up front.
            BindingContext = new BookingSummaryToConfirmViewModel()
            {
                IsLoading = false,
                Items = bookingsSummary
            };
        }
    }
}
