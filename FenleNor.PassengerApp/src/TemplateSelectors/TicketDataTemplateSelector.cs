/*
 * Chooses a ticket row's DataTemplate from its TicketStatus by mapping pairs of statuses onto five
 * layouts, with UnknownTemplate as the fallback.
 */
using Dralenix.App.Services.Models.Api.Response;
using Dralenix.App.ViewModels.Tickets;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.TemplateSelectors
{
    class TicketDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate PendingTemplate { get; set; }
        public DataTemplate PausedTemplate { get; set; }
        public DataTemplate ActiveTemplate { get; set; }
        public DataTemplate InactiveTemplate { get; set; }
        public DataTemplate ExpiredTemplate { get; set; }
        public DataTemplate UnknownTemplate { get; set; }

        /// <summary>
        /// Each status maps to one template: Activated shows as active, Valid (unused) as inactive,
        /// Processing as pending, OnHold as paused, and Validated or Finished with ExpiredTemplate. The cast
        /// throws for items that are not TicketPurchasedViewModel.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {

            // Status is read through a fresh cast in each comparison. The branches are tested in
            // order and the first match wins, but each status appears in only one branch, so
            // reordering them changes nothing.
            if (((TicketPurchasedViewModel)item).Status == TicketStatus.Active
                || ((TicketPurchasedViewModel)item).Status == TicketStatus.Activated)
            {
                return ActiveTemplate;
            }
            else if (((TicketPurchasedViewModel)item).Status == TicketStatus.Inactive
                || ((TicketPurchasedViewModel)item).Status == TicketStatus.Valid)
            {
                return InactiveTemplate;
            }
            else if (((TicketPurchasedViewModel)item).Status == TicketStatus.Validated
                || ((TicketPurchasedViewModel)item).Status == TicketStatus.Finished)
            {
                return ExpiredTemplate;
            }
            else if(((TicketPurchasedViewModel)item).Status == TicketStatus.Pending
                || ((TicketPurchasedViewModel)item).Status == TicketStatus.Processing)
            {
                // Pending shares the pending layout with Processing.
                return PendingTemplate;
            }
            else if (((TicketPurchasedViewModel)item).Status == TicketStatus.OnHold)
            {
                return PausedTemplate;
            }

            // Any TicketStatus value not named in the branches above ends here instead of
            // throwing.
            return UnknownTemplate;
        }
    }
}
