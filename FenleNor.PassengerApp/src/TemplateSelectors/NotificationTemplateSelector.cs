/*
 * Picks the Xamarin.Forms DataTemplate for a notification list item by branching first on its
 * NotificationType and then on its NotificationEvent. Each typed branch first checks that the
 * detail object its layout needs (booking, user and stop, ticket, or service update) is present,
 * and returns GeneralTemplate when it is null. The template properties are set by whoever creates
 * the selector, and any one left unset makes the selector return null for the items that reach it.
 */
using System;
using Dralenix.App.Services.Models.Api.Response;
using Dralenix.App.Services.Models.ApiV2.Response;
using FenleNor.PassengerApp.ViewModels;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.TemplateSelectors
{
    class NotificationTemplateSelector : DataTemplateSelector
    {
        public DataTemplate BookingTemplate { get; set; }
        public DataTemplate JourneyStartedTemplate { get; set; }

        public DataTemplate BusScanOnTemplate { get; set; }
        public DataTemplate BusScanOffTemplate { get; set; }
        public DataTemplate TicketTemplate { get; set; }
        public DataTemplate RegionTemplate { get; set; }
        public DataTemplate ServiceUpdateTemplate { get; set; }

        public DataTemplate UnknownTemplate { get; set; }
        public DataTemplate GeneralTemplate { get; set; }

        public DataTemplate GenericContactTemplate { get; set; }
        public DataTemplate BookACoachContactTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object i, BindableObject container)
        {
            // The cast requires every bound item to be a NotificationItemViewModelV2, and any
            // other type throws InvalidCastException.
            var item = (NotificationItemViewModelV2)i;
            
            if(item.Type == NotificationType.Booking)
            {
                // A booking notification without booking details cannot fill either booking
                // layout, so it falls back to the general one.
                if (item.Details.Booking == null) return GeneralTemplate;
                // Only JourneyStarted has a layout of its own, and every other booking event uses
                // BookingTemplate.
                switch (item.Event)
                {
                    case NotificationEvent.JourneyStarted:
                        return JourneyStartedTemplate;
                    default:
                        return BookingTemplate;
                }
            }
            else if(item.Type == NotificationType.BusScan)
            {
                // Both user and stop are required, so if either one is missing the general layout
                // is used.
                if (item.Details.User == null
                    || item.Details.Stop == null) return GeneralTemplate;

                // Any event other than BusScanOn, not only BusScanOff, selects BusScanOffTemplate.
                switch (item.Event)
                {
                    case NotificationEvent.BusScanOn:
                        return BusScanOnTemplate;
                    default:
                        return BusScanOffTemplate;
                }
            }
            else if(item.Type == NotificationType.Ticket)
            {
                if (item.Details.Ticket == null) return GeneralTemplate;

                // The switch has only a default case, so every ticket event with ticket details
                // gets TicketTemplate.
                switch (item.Event)
                {
                    default:
                        return TicketTemplate;
                }
            }
            else if (item.Type == NotificationType.ServiceUpdate || item.Type == NotificationType.ServiceUpdates)
            {
                // The singular and plural service update types are handled alike, and both need
                // ServiceUpdate details.
                if(item.Details.ServiceUpdate == null) return GeneralTemplate;
                // Only RegionUpdate switches to RegionTemplate, so the explicit ServiceUpdate case
                // gives the same result as default.
                switch (item.Event)
                {
                    case NotificationEvent.ServiceUpdate:
                        return ServiceUpdateTemplate;
                    case NotificationEvent.RegionUpdate:
                        return RegionTemplate;
                    default:
                        return ServiceUpdateTemplate;
                }
            }
            else
            {
                // Contact and coach-hire requests have no type of their own in every API version,
                // so they are matched by the type's name.
                switch (item.Type.ToString())
                {
                    // Matching on ToString ties these cases to the exact enum member names, and a
                    // renamed member would fall through to UnknownTemplate.
                    case "Contact":
                        return GenericContactTemplate;
                    case "BookACoach":
                        return BookACoachContactTemplate;
                    default:
                        // Types not handled by any branch above land here.
                        return UnknownTemplate;
                }
            }
        }
    }
}
