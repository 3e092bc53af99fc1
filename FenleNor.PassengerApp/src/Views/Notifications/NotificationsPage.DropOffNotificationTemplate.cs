/*
 * Builds the data template for one drop-off notification cell. Each cell shows a humanized date in
 * the top right corner. Below it sits a row with a 48-unit drop-off icon, a sentence naming the
 * user and the stop, and a transparent spacer. The bindings read Date and Details from each bound
 * item.
 */
using System.Collections.Generic;
using FenleNor.PassengerApp.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Notifications
{
    public partial class NotificationsPage : ContentPage
    {
        private DataTemplate CreateDropOffNotificationTemplate()
        {
            // The factory lambda runs again for each cell it creates, so no views are shared
            // between cells.
            return new DataTemplate(() =>
            {
                // The negative bottom margin pulls the row below up by 10 units, so it overlaps
                // the date's strip.
                var dateLabel = new Label
                {
                    Margin = new Thickness(0, 0, 0, -10),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.End,
                    HorizontalTextAlignment = TextAlignment.End,
                    StyleClass = new List<string> { "Small", "Muted", "NoWrap" }
                };
                // The raw Date value passes through the converter returned by
                // FindHumanizeConverter before it is shown.
                dateLabel.SetBinding(Label.TextProperty, new Binding("Date", converter: FindHumanizeConverter()));

                var icon = new Image
                {
                    Source = "ic_dropoff_48_colour",
                    WidthRequest = 48,
                    HeightRequest = 48,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start
                };

                // Each variable part is its own bound span. The bound first name and stop name sit
                // either side of the fixed middle span.
                var userSpan = new Span();
                userSpan.SetBinding(Span.TextProperty, new Binding("Details.User.FirstName"));
                var stopSpan = new Span();
                stopSpan.SetBinding(Span.TextProperty, new Binding("Details.Stop.Name"));

                var formattedText = new FormattedString();
                formattedText.Spans.Add(userSpan);
                formattedText.Spans.Add(new Span { Text = " has scanned off at " });
                formattedText.Spans.Add(stopSpan);

                var titleLabel = new Label
                {
                    StyleClass = new List<string> { "ListTitle" },
                    FormattedText = formattedText
                };

                var textLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Spacing = 2
                };
                textLayout.Children.Add(titleLabel);

                // Holds 75 units at the row's right end, so the text column never stretches into
                // that strip.
                var spacer = new BoxView
                {
                    BackgroundColor = Color.Transparent,
                    WidthRequest = 75
                };

                var rowLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 15
                };
                rowLayout.Children.Add(icon);
                rowLayout.Children.Add(textLayout);
                rowLayout.Children.Add(spacer);

                // Zero spacing keeps the date and the row tight, together with the date's negative
                // margin.
                var cellLayout = new StackLayout
                {
                    BackgroundColor = Color.White,
                    Padding = new Thickness(15),
                    Spacing = 0
                };
                cellLayout.Children.Add(dateLabel);
                cellLayout.Children.Add(rowLayout);

                // Wraps the layout in a ViewCell, so the template produces a cell instead of a
                // bare view.
                return new ViewCell { View = cellLayout };
            });
        }
    }
}
