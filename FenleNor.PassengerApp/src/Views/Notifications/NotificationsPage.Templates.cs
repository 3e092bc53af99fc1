using System.Collections.Generic;
using FenleNor.PassengerApp.Views.Templates;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.Views.Notifications
{
    public partial class NotificationsPage : ContentPage
    {
        // The cell factories InitializeComponent hands to its DataTemplates, one per row kind of the
        // template selector. Each returns a new ViewCell.

        object LoadBusScanOnTemplate() => CreateScanNotificationCell();

        object LoadBusScanOffTemplate() => CreateDropOffNotificationTemplate().CreateContent();

        object LoadGenericContactTemplate() => CreateContactRequestTemplate().CreateContent();

        object LoadBookACoachContactTemplate() => CreateCoachBookingTemplate().CreateContent();

        object LoadServiceUpdateTemplate() => CreateServiceUpdateTemplate().CreateContent();

        object LoadGeneralTemplate() => CreateNotificationTemplate().CreateContent();

        object LoadUnknownTemplate() => new NotificationItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate();

        object LoadAffectedServicesTemplate() => new AffectedServiceTemplate();

        /// <summary>
        /// A booking notification: the server's subject and message.
        /// </summary>
        object LoadBookingTemplate() => CreateMessageCell("ic_booking_48_colour", "Content", "Subject", "Message", null, null);

        /// <summary>
        /// A ticket reminder; a tap puts the ticket back in the cart.
        /// </summary>
        object LoadTicketTemplate() => CreateMessageCell("ic_mticket_expire_48_colour", "Details.Ticket", null, null, "Your M-ticket is about to expire", "Tap here to buy again");

        /// <summary>
        /// A booked journey that has set off: the server's subject and message beside a bus.
        /// </summary>
        object LoadJourneyStartedTemplate() => CreateMessageCell("ic_bus_48_colour", "Content", "Subject", "Message", null, null);

        /// <summary>
        /// An update for the whole region: its title and description, with no service strip.
        /// </summary>
        object LoadRegionUpdateTemplate() => CreateMessageCell("ic_service_update_48_colour", "Details.ServiceUpdate", "Title", "Description", null, null);

        /// <summary>
        /// The common row of <see cref="CreateNotificationCell"/> with a text under its title. The text
        /// column binds to <paramref name="contextPath"/>; each line shows the bound path when one is
        /// given and the fixed text otherwise.
        /// </summary>
        ViewCell CreateMessageCell(string icon, string contextPath, string titlePath, string textPath, string title, string text)
        {
            var cell = CreateNotificationCell(icon, title);
            // The cell's view holds the date, then the row of icon, text column and spacer.
            var textStack = (StackLayout)((StackLayout)((StackLayout)cell.View).Children[1]).Children[1];
            var titleLabel = (Label)textStack.Children[0];
            var textLabel = new Label
            {
                Text = text,
                StyleClass = new List<string> { "ListText" },
                MaxLines = 2,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            textStack.Children.Add(textLabel);
            if (titlePath != null)
            {
                titleLabel.SetBinding(Label.TextProperty, titlePath);
            }
            if (textPath != null)
            {
                textLabel.SetBinding(Label.TextProperty, textPath);
            }
            textStack.SetBinding(BindableObject.BindingContextProperty, contextPath);
            return cell;
        }
    }
}
