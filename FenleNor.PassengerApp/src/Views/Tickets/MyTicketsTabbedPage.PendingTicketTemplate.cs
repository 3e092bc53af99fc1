/*
 * Builds in code the list cell for a pending ticket: a card with the ticket image and price, the
 * ticket name and date, and a notice that the ticket is being processed with a pull-to-refresh
 * hint. LoadTicketDataTemplate assembles nested layouts from the inside out, binds them to the
 * cell's BindingContext and attaches data triggers that change colour or text from bound values.
 * Converters, colours and flags are fetched through FindTemplateResource, which prefers the page's
 * resources and falls back to the application's.
 */
using System.Collections.Generic;
using Dralenix.App.Controls;
using Dralenix.App.Converters;
using Dralenix.App.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Tickets
{
    public partial class MyTicketsTabbedPage : CustomTabbedPage
    {
        /// <summary>
        /// Each call builds a new view tree; only the resource objects fetched by key, such as
        /// converters and colours, are shared between the cells it produces.
        /// </summary>
        private object LoadTicketDataTemplate()
        {
            // While the item's IsRecent matches "true" the card container turns white; otherwise
            // it keeps the transparent background set below.
            var recentTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("IsRecent"),
                Value = "true",
            };
            recentTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White });

            var cardContainer = new Grid { BackgroundColor = Color.Transparent };
            cardContainer.Triggers.Add(recentTrigger);

            // Column 0 sizes to the image and price, and column 1 takes the remaining width for
            // the text; row 1 holds the processing area, which spans both columns.
            var ticketGrid = new Grid();
            ticketGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ticketGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            ticketGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            ticketGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var ticketImage = new Image
            {
                WidthRequest = 54,
                HeightRequest = 54,
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Center,
            };
            ticketImage.SetBinding(Image.SourceProperty, "Image");

            var priceLabel = new Label { StyleClass = new List<string> { "TicketText", "Center", "Bold" } };
            // The price text goes through PriceToGBPConverter; the trigger below overrides it for
            // a zero price.
            priceLabel.SetBinding(Label.TextProperty, new Binding("Price", converter: new PriceToGBPConverter()));
            // When Price matches "0", the text becomes AppResources.Free passed through the
            // upper-case converter. Binding.SelfPath with an explicit source binds to that string
            // itself, not to the item.
            var freeTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("Price"),
                Value = "0",
            };
            freeTrigger.Setters.Add(new Setter
            {
                Property = Label.TextProperty,
                Value = new Binding(
                    Binding.SelfPath,
                    converter: (IValueConverter)this.FindTemplateResource("stringToUpperCaseStringConverter"),
                    source: AppResources.Free),
            });
            priceLabel.Triggers.Add(freeTrigger);

            // An opacity of 0.3 dims the image and price, as it does the details stack, so the
            // card reads as not yet usable.
            var imageStack = new StackLayout
            {
                Margin = new Thickness(20, 20, 0, 20),
                Opacity = 0.3,
            };
            Grid.SetRow(imageStack, 0);
            Grid.SetColumn(imageStack, 0);
            imageStack.Children.Add(ticketImage);
            imageStack.Children.Add(priceLabel);
            ticketGrid.Children.Add(imageStack);

            var nameLabel = new Label { StyleClass = new List<string> { "TicketTitle" } };
            nameLabel.SetBinding(Label.TextProperty, "Name");

            var dateLabel = new Label { StyleClass = new List<string> { "TicketText" } };
            // The purchased format string from AppResources is applied to the PurchasedDate value.
            dateLabel.SetBinding(Label.TextProperty, new Binding("PurchasedDate", stringFormat: AppResources.PurchasedTitleStringFormat));
            // The source here is the "HasOnlyFrequameNo" resource, not the item, so this condition
            // is the same for every cell. When it matches "True", the claimed format replaces the
            // purchased one.
            var claimedTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding(Binding.SelfPath, source: this.FindTemplateResource("HasOnlyFrequameNo")),
                Value = "True",
            };
            claimedTrigger.Setters.Add(new Setter
            {
                Property = Label.TextProperty,
                Value = new Binding("PurchasedDate", stringFormat: AppResources.ClaimedTitleStringFormat),
            });
            dateLabel.Triggers.Add(claimedTrigger);

            var detailsStack = new StackLayout
            {
                Spacing = 5,
                Margin = new Thickness(20),
                Opacity = 0.3,
            };
            Grid.SetRow(detailsStack, 0);
            Grid.SetColumn(detailsStack, 1);
            detailsStack.Children.Add(nameLabel);
            detailsStack.Children.Add(dateLabel);
            ticketGrid.Children.Add(detailsStack);

            var processingGrid = new Grid();
            Grid.SetRow(processingGrid, 1);
            Grid.SetColumnSpan(processingGrid, 2);
            // The 1-unit first row holds the separator line between the ticket details and the
            // processing notice.
            processingGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            processingGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // The cast throws if the resource is not a Color.
            var separator = new BoxView { BackgroundColor = (Color)this.FindTemplateResource("ColorSeperator") };
            Grid.SetRow(separator, 0);
            processingGrid.Children.Add(separator);

            var processingStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(10),
                Orientation = StackOrientation.Vertical,
                Spacing = 10,
            };
            Grid.SetRow(processingStack, 1);

            var processingLabel = new Label
            {
                Text = AppResources.YourTicketIsBeingProcessed,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            processingStack.Children.Add(processingLabel);

            var refreshHint = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
            };

            var refreshIcon = new Image { WidthRequest = 16, HeightRequest = 16 };
            // The converter builds the icon image from the "fas, sync-alt" source string, with
            // ColorPrimary as its parameter.
            refreshIcon.SetBinding(Image.SourceProperty, new Binding(
                Binding.SelfPath,
                converter: (IValueConverter)this.FindTemplateResource("FontAwesomeConverter"),
                converterParameter: this.FindTemplateResource("ColorPrimary"),
                source: "fas, sync-alt"));
            refreshHint.Children.Add(refreshIcon);

            var pullLabel = new Label
            {
                Text = AppResources.PullToRefresh,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
            };
            refreshHint.Children.Add(pullLabel);

            processingStack.Children.Add(refreshHint);
            processingGrid.Children.Add(processingStack);
            ticketGrid.Children.Add(processingGrid);

            var innerFrame = new Frame
            {
                HasShadow = false,
                Padding = new Thickness(0),
                CornerRadius = 7,
                BorderColor = Color.Transparent,
                Content = ticketGrid,
            };

            // The outer frame's 1-unit padding lets its separator-coloured background show as a
            // thin border around the inner frame. Its corner radius of 8 against the inner 7 keeps
            // that border even around the corners.
            var outerFrame = new Frame
            {
                Margin = new Thickness(15, 0, 15, 15),
                BorderColor = Color.Transparent,
                HasShadow = false,
                CornerRadius = 8,
                Padding = new Thickness(1),
                BackgroundColor = (Color)this.FindTemplateResource("ColorSeperator"),
                Content = innerFrame,
            };
            cardContainer.Children.Add(outerFrame);

            var cellStack = new StackLayout { Spacing = 0 };
            cellStack.Children.Add(cardContainer);

            // The card is wrapped in a StackLayout and then a ViewCell, so the returned object can
            // serve directly as a list cell.
            return new ViewCell { View = cellStack };
        }

        private object FindTemplateResource(string key)
        {
            // The page's own dictionary is checked first, so a page-level entry overrides an
            // application-level one with the same key.
            if (this.Resources != null && this.Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // Here the dictionary indexer is used, which throws if the key is missing from the
            // application resources too. Application.Current must also be set.
            return Application.Current.Resources[key];
        }
    }
}
