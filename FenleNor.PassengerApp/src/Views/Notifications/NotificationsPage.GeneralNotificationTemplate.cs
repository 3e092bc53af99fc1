/*
 * Builds, in code rather than XAML, the list cell for a general notification on the notifications
 * page. Each cell shows a right-aligned date above a horizontal row holding a fixed icon, a
 * subject and message block, and a transparent spacer. The date is formatted by a converter found
 * in page resources first, then in application resources.
 */
using System.Collections.Generic;
using FenleNor.PassengerApp.Services;
using FenleNor.PassengerApp.ViewModels.Notifications;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Notifications
{
    public partial class NotificationsPage : ContentPage
    {
        private DataTemplate CreateNotificationTemplate()
        {
            // The factory lambda runs for each cell created, so every cell gets its own view tree
            // and bindings.
            return new DataTemplate(() =>
            {
                var container = new StackLayout
                {
                    BackgroundColor = Color.White,
                    Padding = new Thickness(15),
                    Spacing = 0
                };

                // The negative bottom margin pulls the row up by 10, so the date overlaps the
                // row's top instead of taking a full line of height.
                var dateLabel = new Label
                {
                    Margin = new Thickness(0, 0, 0, -10),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.End,
                    HorizontalTextAlignment = TextAlignment.End,
                    StyleClass = new List<string> { "Small", "Muted", "NoWrap" }
                };
                // If no converter is found, the binding gets a null converter and the date is
                // shown unconverted.
                dateLabel.SetBinding(Label.TextProperty, new Binding("Date", converter: FindHumanizeConverter()));
                container.Children.Add(dateLabel);

                var row = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 15
                };

                var icon = new Image
                {
                    Source = ImageSource.FromFile("settings_icon"),
                    WidthRequest = 48,
                    HeightRequest = 48,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start
                };
                row.Children.Add(icon);

                var content = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Spacing = 2
                };
                // Sets this block's binding context to the item's Content, so Subject and Message
                // resolve on that object rather than on the bound item itself.
                content.SetBinding(BindableObject.BindingContextProperty, new Binding("Content"));

                var subjectLabel = new Label
                {
                    StyleClass = new List<string> { "ListTitle" }
                };
                subjectLabel.SetBinding(Label.TextProperty, new Binding("Subject"));
                content.Children.Add(subjectLabel);

                var messageLabel = new Label
                {
                    StyleClass = new List<string> { "ListText" },
                    MaxLines = 2,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                messageLabel.SetBinding(Label.TextProperty, new Binding("Message"));
                content.Children.Add(messageLabel);

                row.Children.Add(content);

                // Reserves 75 units of empty width at the right end of the row.
                row.Children.Add(new BoxView
                {
                    BackgroundColor = Color.Transparent,
                    WidthRequest = 75
                });

                container.Children.Add(row);

                return new ViewCell { View = container };
            });
        }

        private IValueConverter FindHumanizeConverter()
        {
            const string key = "HumanizeConverter";

            // Page resources take precedence; an entry found here that is not an IValueConverter
            // returns null without checking application resources.
            if (Resources != null && Resources.TryGetValue(key, out var pageValue))
                return pageValue as IValueConverter;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                return appValue as IValueConverter;

            return null;
        }
    }
}
