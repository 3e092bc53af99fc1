/*
 * Picks the fully booked template for a departure whose remaining seats are zero or fewer and the
 * default template otherwise; each item is cast to SelectDepartureTimeModel.
 */
using FenleNor.PassengerApp.ViewModels;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.TemplateSelectors {
    class BookingDepartureTimeTemplateSelector : DataTemplateSelector {
        public DataTemplate DefaultTemplate { get; set; }
        public DataTemplate FullyBookedTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container) {
            var viewModel = (SelectDepartureTimeModel) item;
            if (viewModel.SeatsRemaining <= 0)
                return FullyBookedTemplate;
            
            return DefaultTemplate;
        }
    }
}
