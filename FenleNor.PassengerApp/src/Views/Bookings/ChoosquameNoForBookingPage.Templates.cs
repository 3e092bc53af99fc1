using Xamarin.Forms;

namespace FenleNor.PassengerApp.Views.Bookings
{
    public partial class ChoosquameNoForBookingPage : ContentPage
    {
        /// <summary>
        /// Gives the two lists their rows and empty states: the passenger's own tickets, and the
        /// tickets on sale with their fares.
        /// </summary>
        private void SetListTemplates()
        {
            BindableLayout.SetItemTemplate(MyTicketsList, new DataTemplate(LoadTicketTemplate));
            BindableLayout.SetEmptyViewTemplate(MyTicketsList, CreateNoMyTicketsTemplate());

            BindableLayout.SetItemTemplate(TicketsList, new DataTemplate(LoadTicketGroupTemplate));
            BindableLayout.SetEmptyViewTemplate(TicketsList, CreateNoTicketsTemplate());
        }

        /// <summary>
        /// One fare of a ticket on sale.
        /// </summary>
        private object LoadFareTemplate() => CreateTicketItemView();
    }
}
