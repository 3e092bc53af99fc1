/*
 * Builds in code a view laid out as a padded horizontal row with a one-unit separator line beneath
 * it. Its labels and buttons bind to properties of whatever item becomes the row's binding
 * context: name, fare, unique code, activation counts and IsInCart. The two buttons take their
 * commands from the page's own BindingContext and pass the row's item as the command parameter.
 * Converters and the separator colour are looked up first in the page's resources, then in the
 * application's.
 */
using System;
using System.Collections.Generic;
using Dralenix.App.Resources;
using Dralenix.Companies.Models;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.Views.Bookings
{
    public partial class ChoosquameNoForBookingPage : ContentPage
    {
        /// <summary>
        /// Page resources win over application resources. If neither dictionary holds the key, the
        /// indexer on Application.Current.Resources throws instead of returning null.
        /// </summary>
        private object GetResource(string key)
        {
            // The page may have no resource dictionary at all, so it is checked before any lookup.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }

        private View LoadTicketTemplate()
        {
            var nameLabel = new Label
            {
                StyleClass = new List<string> { "ListTitle", "Bold" }
            };
            // Name and fare are three spans in one label, so an item named "Day pass" with fare
            // "5.00" reads "Day pass - 5.00".
            var nameSpan = new Span();
            nameSpan.SetBinding(Span.TextProperty, "Details.Name");
            var separatorSpan = new Span { Text = " - " };
            var fareSpan = new Span();
            fareSpan.SetBinding(Span.TextProperty, "Details.Fare");
            var formattedText = new FormattedString();
            formattedText.Spans.Add(nameSpan);
            formattedText.Spans.Add(separatorSpan);
            formattedText.Spans.Add(fareSpan);
            nameLabel.FormattedText = formattedText;

            var codeLabel = new Label
            {
                StyleClass = new List<string> { "ListText" }
            };
            // The code is shown through the localized format string rather than as the raw value.
            codeLabel.SetBinding(Label.TextProperty, new Binding("UniqueCode", stringFormat: AppResources.TicketIdTitleStringFormat));

            var remainingLabel = new Label
            {
                StyleClass = new List<string> { "Primary" }
            };
            remainingLabel.SetBinding(Label.TextProperty, new Binding("Activations.Remaining",
                converter: (IValueConverter)GetResource("TripsRemainingConverter")));
            // Visibility depends on Activations.Total as judged by the converter with parameter
            // "1", while the text comes from Activations.Remaining.
            remainingLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Activations.Total",
                converter: (IValueConverter)GetResource("IntGreaterThanConverter"),
                converterParameter: "1"));

            var detailsLayout = new StackLayout
            {
                Spacing = 0,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            detailsLayout.Children.Add(nameLabel);
            detailsLayout.Children.Add(codeLabel);
            detailsLayout.Children.Add(remainingLabel);

            var removeButton = new Button
            {
                VerticalOptions = LayoutOptions.Center,
                Text = "Remove",
                StyleClass = new List<string> { "Danger" }
            };
            // With source set to this, the path resolves against the page, reaching the page's
            // view model rather than the row item.
            removeButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.RemoveMyTicketCommand", source: this));
            // "." passes the whole row item to the command.
            removeButton.SetBinding(Button.CommandParameterProperty, ".");
            removeButton.SetBinding(VisualElement.IsVisibleProperty, "IsInCart");

            var useButton = new Button
            {
                VerticalOptions = LayoutOptions.Center,
                Text = "Use ticket",
                StyleClass = new List<string> { "Outline" }
            };
            useButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.AddMyTicketCommand", source: this));
            useButton.SetBinding(Button.CommandParameterProperty, ".");
            // The same IsInCart value drives both buttons, inverted here, so Use and Remove swap
            // with each other.
            useButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsInCart",
                converter: (IValueConverter)GetResource("BoolInverseConverter")));

            var rowLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10
            };
            rowLayout.Children.Add(detailsLayout);
            rowLayout.Children.Add(removeButton);
            rowLayout.Children.Add(useButton);

            var paddedLayout = new StackLayout
            {
                Padding = new Thickness(15)
            };
            paddedLayout.Children.Add(rowLayout);

            var separator = new BoxView
            {
                HeightRequest = 1,
                BackgroundColor = (Color)GetResource("ColorSeperator")
            };

            // Zero spacing keeps the separator flush against the padded row.
            var rootLayout = new StackLayout
            {
                Spacing = 0
            };
            rootLayout.Children.Add(paddedLayout);
            rootLayout.Children.Add(separator);

            return rootLayout;
        }
    }
}
