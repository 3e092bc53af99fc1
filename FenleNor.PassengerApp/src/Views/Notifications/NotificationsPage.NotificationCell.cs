/*
 * Builds the list cells for the notifications page. Each template factory passes its own icon and
 * fixed title to CreateNotificationCell. That method lays out a date row above a horizontal row
 * holding the icon, the title and a blank spacer. Only the date label is data-bound; everything
 * else is fixed per template.
 */
using System.Collections.Generic;
using FenleNor.PassengerApp.ViewModels.Notifications;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Notifications
{
    public partial class NotificationsPage : ContentPage
    {
        private DataTemplate CreateContactRequestTemplate()
        {
            // The lambda runs each time the list needs a cell, so every row gets its own new
            // controls.
            return new DataTemplate(() => CreateNotificationCell("ic_chat_48_colour", "You made a contact request"));
        }

        private DataTemplate CreateCoachBookingTemplate()
        {
            return new DataTemplate(() => CreateNotificationCell("ic_book_coach_48_colour", "You requested to book a coach"));
        }

        /// <summary>
        /// The outer stack has zero spacing, so any gap between the date and the content row comes
        /// only from the date label's margin.
        /// </summary>
        private ViewCell CreateNotificationCell(string icon, string title)
        {
            // The bottom margin of -10 pulls the content row up by 10 units, so it partly shares
            // the height of the end-aligned date.
            var dateLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, -10),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                StyleClass = new List<string> { "Small", "Muted", "NoWrap" }
            };
            // "Date" is resolved against the cell's BindingContext, which is the list item, and
            // the converter from FindHumanizeConverter sets the text.
            dateLabel.SetBinding(Label.TextProperty, new Binding("Date", converter: FindHumanizeConverter()));

            var titleLabel = new Label
            {
                Text = title,
                StyleClass = new List<string> { "ListTitle" }
            };

            var content = new StackLayout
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
                    new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.Center,
                        Spacing = 2,
                        Children = { titleLabel }
                    },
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
                    Children = { dateLabel, content }
                }
            };
        }
    }
}
