/*
 * Builds, in code, a list cell for one expired ticket. The cell is a bordered card that shows the
 * ticket image and price, an "Expired" badge, the name, the code and the date, then a separator
 * and a "buy again" tap area. Bindings without an explicit source read from the cell's
 * BindingContext, the ticket item. Bindings with an explicit source read from page or application
 * resources, fetched through FindStaticResource, or from the page itself. Tapping "buy again" runs
 * the page's TicketTapped_Command with the ticket as its parameter.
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
        /// Checks the page's own resources first and then falls back to the application dictionary,
        /// so a page-level entry overrides an application entry with the same key. The null check
        /// covers a page that defines no resources.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Each call builds a new, independent visual tree. Item-relative bindings resolve against
        /// whatever item the cell is given, so the same builder serves every expired ticket.
        /// </summary>
        private ViewCell CreateExpiredTicketCell()
        {
            // Row 0 holds the image/price column and the details column. Row 1 is a separator one
            // unit tall. Row 2 holds the buy-again action, which spans both columns.
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(1) },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            // Ticket image and price
            var priceStack = new StackLayout
            {
                Margin = new Thickness(20, 20, 0, 20)
            };
            Grid.SetRow(priceStack, 0);
            Grid.SetColumn(priceStack, 0);

            var ticketImage = new Image
            {
                WidthRequest = 54,
                HeightRequest = 54,
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Center
            };
            ticketImage.SetBinding(Image.SourceProperty, "Image");
            priceStack.Children.Add(ticketImage);

            var priceLabel = new Label
            {
                StyleClass = new List<string> { "TicketText", "Center", "Bold" }
            };
            // The Price value goes through PriceToGBPConverter before it is displayed.
            priceLabel.SetBinding(Label.TextProperty, new Binding("Price", converter: new PriceToGBPConverter()));
            // While the bound Price equals the value "0", this trigger replaces the converted
            // price text with the localized "Free" text.
            var freeTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("Price"),
                Value = "0"
            };
            // The setter's Binding has path "." and the Free string as its source, so the
            // converter receives that string itself and the label shows it upper-cased.
            freeTrigger.Setters.Add(new Setter
            {
                Property = Label.TextProperty,
                Value = new Binding(".",
                    converter: (IValueConverter)FindStaticResource("stringToUpperCaseStringConverter"),
                    source: AppResources.Free)
            });
            priceLabel.Triggers.Add(freeTrigger);
            priceStack.Children.Add(priceLabel);
            grid.Children.Add(priceStack);

            // Ticket details
            var detailsStack = new StackLayout
            {
                Spacing = 5,
                Margin = new Thickness(20)
            };
            Grid.SetRow(detailsStack, 0);
            Grid.SetColumn(detailsStack, 1);

            // The badge has fixed text and a muted colour and is not bound to the item, because
            // every cell built here represents an expired ticket.
            var statusFrame = new Frame
            {
                StyleClass = new List<string> { "TicketStatus" },
                BackgroundColor = (Color)FindStaticResource("ColorTextMuted"),
                Content = new Label
                {
                    Text = AppResources.Expired,
                    StyleClass = new List<string> { "TicketStatus" }
                }
            };
            detailsStack.Children.Add(statusFrame);

            var nameLabel = new Label
            {
                StyleClass = new List<string> { "TicketTitle" }
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");
            detailsStack.Children.Add(nameLabel);

            var codeLabel = new Label
            {
                StyleClass = new List<string> { "TicketText" }
            };
            // The ticket code is inserted into the localized format string, for example a format
            // with one placeholder and a code of 1234.
            codeLabel.SetBinding(Label.TextProperty, new Binding("TicketCode", stringFormat: AppResources.TicketIdTitleStringFormat));
            detailsStack.Children.Add(codeLabel);

            var purchasedLabel = new Label
            {
                StyleClass = new List<string> { "TicketText" }
            };
            purchasedLabel.SetBinding(Label.TextProperty, new Binding("PurchasedDate", stringFormat: AppResources.PurchasedTitleStringFormat));
            // The trigger's source is a shared resource rather than the item, so every cell
            // switches the same way. When that resource compares equal to "True", the same
            // PurchasedDate is shown with the Claimed format instead of the Purchased format.
            var claimedTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding(".", source: FindStaticResource("HasOnlyFrequameNo")),
                Value = "True"
            };
            claimedTrigger.Setters.Add(new Setter
            {
                Property = Label.TextProperty,
                Value = new Binding("PurchasedDate", stringFormat: AppResources.ClaimedTitleStringFormat)
            });
            purchasedLabel.Triggers.Add(claimedTrigger);
            detailsStack.Children.Add(purchasedLabel);
            grid.Children.Add(detailsStack);

            // Separator
            var separator = new BoxView();
            Grid.SetRow(separator, 1);
            Grid.SetColumnSpan(separator, 2);
            separator.BackgroundColor = (Color)FindStaticResource("ColorSeperator");
            grid.Children.Add(separator);

            // Buy again action
            var buyAgainStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(15),
                Orientation = StackOrientation.Horizontal,
                Spacing = 10
            };
            Grid.SetRow(buyAgainStack, 2);
            Grid.SetColumnSpan(buyAgainStack, 2);

            var tapGesture = new TapGestureRecognizer();
            // The command is bound with the page as its source because the command lives on the
            // page, not on the item. The parameter "." hands over the tapped cell's ticket. The
            // recognizer sits on the whole stack, so taps on either the icon or the label fire it.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("TicketTapped_Command", source: this));
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            buyAgainStack.GestureRecognizers.Add(tapGesture);

            var basketImage = new Image
            {
                WidthRequest = 24,
                HeightRequest = 24
            };
            // The literal icon string is passed to FontAwesomeConverter as its value, with the
            // primary colour as the converter parameter, to produce the image source.
            basketImage.SetBinding(Image.SourceProperty, new Binding(".",
                converter: (IValueConverter)FindStaticResource("FontAwesomeConverter"),
                converterParameter: FindStaticResource("ColorPrimary"),
                source: "fas, shopping-basket"));
            buyAgainStack.Children.Add(basketImage);

            var buyAgainLabel = new Label();
            buyAgainLabel.SetBinding(Label.TextProperty, new Binding(".",
                converter: (IValueConverter)FindStaticResource("stringToUpperCaseStringConverter"),
                source: AppResources.BuyTicketAgain));
            buyAgainLabel.TextColor = (Color)FindStaticResource("ColorPrimary");
            buyAgainLabel.CharacterSpacing = 1;
            // The resource is stored as an OnPlatform<string>. It converts implicitly to the
            // current platform's font family.
            buyAgainLabel.FontFamily = (OnPlatform<string>)FindStaticResource("FontDefaultBold");
            buyAgainStack.Children.Add(buyAgainLabel);
            grid.Children.Add(buyAgainStack);

            // The inner frame rounds the grid's corners with radius 7.
            var innerFrame = new Frame
            {
                HasShadow = false,
                Padding = new Thickness(0),
                CornerRadius = 7,
                BorderColor = Color.Transparent,
                Content = grid
            };

            // The outer frame's one-unit padding lets its separator-coloured background show as a
            // thin border around the inner frame. Its radius of 8 equals the inner 7 plus the
            // 1-unit padding, so the two curves stay concentric.
            var outerFrame = new Frame
            {
                Margin = new Thickness(15, 0, 15, 15),
                BorderColor = Color.Transparent,
                CornerRadius = 8,
                Padding = new Thickness(1),
                BackgroundColor = (Color)FindStaticResource("ColorSeperator"),
                HasShadow = false,
                Content = innerFrame
            };

            return new ViewCell { View = outerFrame };
        }
    }
}
