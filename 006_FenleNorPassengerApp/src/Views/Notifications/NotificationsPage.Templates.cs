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
        /// The common row: the humanized date at the top right, an icon, and a title over a text.
        /// The text column binds to <paramref name="contextPath"/>; each line shows the bound path
        /// when one is given and the fixed text otherwise.
        /// </summary>
        ViewCell CreateMessageCell(string icon, string contextPath, string titlePath, string textPath, string title, string text)
        {
            var dateLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, -10),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                StyleClass = new List<string> { "Small", "Muted", "NoWrap" }
            };
            dateLabel.SetBinding(Label.TextProperty, new Binding("Date", converter: FindHumanizeConverter()));

            var titleLabel = new Label
            {
                Text = title,
                StyleClass = new List<string> { "ListTitle" }
            };
            var textLabel = new Label
            {
                Text = text,
                StyleClass = new List<string> { "ListText" },
                MaxLines = 2,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            if (titlePath != null)
            {
                titleLabel.SetBinding(Label.TextProperty, titlePath);
            }
            if (textPath != null)
            {
                textLabel.SetBinding(Label.TextProperty, textPath);
            }

            var textStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 2,
                Children = { titleLabel, textLabel }
            };
            textStack.SetBinding(BindableObject.BindingContextProperty, contextPath);

            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 15,
                Children =
                {
                    new Image
                    {
                        Source = icon,
                        WidthRequest = 48,
                        HeightRequest = 48,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Start
                    },
                    textStack,
                    new BoxView
                    {
                        BackgroundColor = Color.Transparent,
                        WidthRequest = 75
                    }
                }
            };

            return new ViewCell
            {
                View = new StackLayout
                {
                    BackgroundColor = Color.White,
                    Padding = new Thickness(15),
                    Spacing = 0,
                    Children = { dateLabel, row }
                }
            };
        }
    }
}
