/*
 * Builds in code the list cell for a scan notification: a ViewCell whose vertical stack shows a
 * right-aligned, humanized date above a horizontal row of a fixed icon, a title sentence made of
 * three spans, and a fixed-width transparent spacer. All text comes from bindings against the
 * cell's binding context (Date, Details.User.FirstName, Details.Stop.Name), so the cell shows data
 * only once the list gives it an item. FindConverter resolves the date converter by resource key.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.Views.Notifications {
    
    
    public partial class NotificationsPage : ContentPage {

        private object CreateScanNotificationCell() {
            var dateLabel = new Label {
                Margin = new Thickness(0, 0, 0, -10),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                StyleClass = new List<string> { "Small", "Muted", "NoWrap" }
            };
            // If no converter is found under that key, the binding gets a null converter and Date
            // is shown without humanizing.
            dateLabel.SetBinding(Label.TextProperty, new Binding("Date", converter: FindConverter("HumanizeConverter")));

            var icon = new Image {
                Source = "ic_dropoff_48_colour",
                WidthRequest = 48D,
                HeightRequest = 48D,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };

            var firstNameSpan = new Span();
            firstNameSpan.SetBinding(Span.TextProperty, "Details.User.FirstName");
            // The leading and trailing spaces keep the bound first name and stop name apart,
            // giving "<first name> has scanned on at <stop name>".
            var separatorSpan = new Span { Text = " has scanned on at " };
            var stopNameSpan = new Span();
            stopNameSpan.SetBinding(Span.TextProperty, "Details.Stop.Name");

            var formattedText = new FormattedString();
            formattedText.Spans.Add(firstNameSpan);
            formattedText.Spans.Add(separatorSpan);
            formattedText.Spans.Add(stopNameSpan);

            var titleLabel = new Label {
                StyleClass = new List<string> { "ListTitle" },
                FormattedText = formattedText
            };

            var textStack = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 2D
            };
            textStack.Children.Add(titleLabel);

            // Keeps 75 units empty at the row's right end; the FillAndExpand text stack takes the
            // width left between the icon and this spacer.
            var spacer = new BoxView {
                BackgroundColor = Color.Transparent,
                WidthRequest = 75D
            };

            var rowStack = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Spacing = 15D
            };
            rowStack.Children.Add(icon);
            rowStack.Children.Add(textStack);
            rowStack.Children.Add(spacer);

            var cellStack = new StackLayout {
                BackgroundColor = Color.White,
                Padding = new Thickness(15),
                Spacing = 0D
            };
            cellStack.Children.Add(dateLabel);
            cellStack.Children.Add(rowStack);

            return new ViewCell { View = cellStack };
        }

        private IValueConverter FindConverter(string key) {
            // Page resources are checked first, so they override an application entry with the
            // same key; a page entry that is not an IValueConverter returns null without checking
            // the application dictionary.
            if (Resources != null && Resources.TryGetValue(key, out var value)) {
                return value as IValueConverter;
            }
            // Application.Current can be null, in which case the null-conditional skips this
            // lookup and null is returned.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value)) {
                return value as IValueConverter;
            }
            return null;
        }
    }
}
