/*
 * Builds, in code, the row shown for each ticket entry: name and price on the left, a
 * minus/count/plus control on the right, then a thin separator beneath. Text bindings read Name,
 * Price.DisplayTotal and CountInCart from whatever item the row is bound to. The two buttons
 * instead reach the page's view model through the element named "CurrentPage" and hand it that
 * same item. FindResource supplies the converter and colors, looking in the page's resources
 * before the application's.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.Views.Bookings
{
    public partial class ChoosquameNoForBookingPage : ContentPage
    {
        /// <summary>
        /// Returns a new, unshared view tree on every call; all path bindings resolve against the
        /// row's BindingContext.
        /// </summary>
        private View CreateTicketItemView()
        {
            var nameLabel = new Label
            {
                StyleClass = new List<string> { "ListTitle" },
                VerticalOptions = LayoutOptions.Center
            };
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));

            var priceLabel = new Label
            {
                StyleClass = new List<string> { "ListText" },
                VerticalOptions = LayoutOptions.Center
            };
            // Nested path: the price text comes from the DisplayTotal member of the item's Price.
            priceLabel.SetBinding(Label.TextProperty, new Binding("Price.DisplayTotal"));

            var infoLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 5,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            infoLayout.Children.Add(nameLabel);
            infoLayout.Children.Add(priceLabel);

            var removeButton = new ImageButton
            {
                BackgroundColor = Color.Transparent
            };
            // The binding source is the constant string, and the path "." passes it through, so
            // the converter receives "fas, minus" as its value and the primary color as its
            // parameter; the row's item plays no part in the icon.
            removeButton.SetBinding(ImageButton.SourceProperty,
                new Binding(".",
                    converter: (IValueConverter)FindResource("FontAwesomeConverter"),
                    converterParameter: FindResource("ColorPrimary"),
                    source: "fas, minus"));
            // The command belongs to the page's BindingContext, not the row's item, so the source
            // is the element found under "CurrentPage" at creation time.
            removeButton.SetBinding(ImageButton.CommandProperty,
                new Binding("BindingContext.RemoveTicketCommand", source: FindByName("CurrentPage")));
            // Gives the command the row's own bound item, telling it which ticket to change.
            removeButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));

            var countLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                StyleClass = new List<string> { "Primary", "Bold" },
                FontSize = 20
            };
            countLabel.SetBinding(Label.TextProperty, new Binding("CountInCart"));

            var addButton = new ImageButton
            {
                BackgroundColor = Color.Transparent
            };
            addButton.SetBinding(ImageButton.SourceProperty,
                new Binding(".",
                    converter: (IValueConverter)FindResource("FontAwesomeConverter"),
                    converterParameter: FindResource("ColorPrimary"),
                    source: "fas, plus"));
            addButton.SetBinding(ImageButton.CommandProperty,
                new Binding("BindingContext.AddTicketCommand", source: FindByName("CurrentPage")));
            addButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));

            var countLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End
            };
            countLayout.Children.Add(removeButton);
            countLayout.Children.Add(countLabel);
            countLayout.Children.Add(addButton);

            var rowLayout = new StackLayout
            {
                Spacing = 10,
                Orientation = StackOrientation.Horizontal
            };
            rowLayout.Children.Add(infoLayout);
            rowLayout.Children.Add(countLayout);

            var separator = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = (Color)FindResource("ColorSeperator")
            };

            var root = new StackLayout();
            root.Children.Add(rowLayout);
            root.Children.Add(separator);
            return root;
        }

        /// <summary>
        /// Searches the page's Resources first, then Application.Current's; returns null rather
        /// than throwing when neither holds the key.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
