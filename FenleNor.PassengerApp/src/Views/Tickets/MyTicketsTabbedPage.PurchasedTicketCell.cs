/*
 * Builds in code the list cell for one purchased ticket: a bordered card with image and price, the
 * ticket details, an ActivatedBookedTickets view and an action bar with gift and activate buttons.
 * Each visual is bound to properties of the ticket item in the cell's binding context, and
 * triggers switch texts, colours and visibility as those properties change. Styles, colours, fonts
 * and converters come from LookupTicketResource, which checks the page's own resources before the
 * application's. Taps on the two buttons run commands read from the element named "CurrentPage",
 * passing the ticket as the parameter.
 */
using Xamarin.Forms;

using Dralenix.App.Converters;
using Dralenix.App.Resources;

using FenleNor.PassengerApp.Views.Templates;

namespace FenleNor.PassengerApp.Views.Tickets
{
    public partial class MyTicketsTabbedPage : Dralenix.App.Controls.CustomTabbedPage
    {
        /// <summary>
        /// Creates a new cell each time it is called; nothing is shared between cells except the
        /// converters and resources looked up at the start.
        /// </summary>
        ViewCell CreateTicketCell ()
        {
            // The cell's binding context is the ticket, so the page-level commands must be bound
            // with this named element as an explicit source. The lookup is done once here, not per
            // binding.
            var currentPage = this.FindByName<object> ("CurrentPage");
            // The casts assume these keys hold converters. A key found in neither resource
            // dictionary fails inside LookupTicketResource rather than yielding null.
            var upperCaseConverter = (IValueConverter)LookupTicketResource ("stringToUpperCaseStringConverter");
            var fontAwesomeConverter = (IValueConverter)LookupTicketResource ("FontAwesomeConverter");

            // Image and price column
            var ticketImage = new Image {
                WidthRequest = 54,
                HeightRequest = 54,
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Center
            };
            // "Image" is read from the ticket item. The 54 by 54 request with AspectFill crops the
            // picture to a square rather than letterboxing it.
            ticketImage.SetBinding (Image.SourceProperty, new Binding ("Image"));

            var priceLabel = new Label { StyleClass = new[] { "TicketText", "Center", "Bold" } };
            // The normal text is Price passed through PriceToGBPConverter. The trigger below
            // replaces it for free tickets.
            priceLabel.SetBinding (Label.TextProperty, new Binding ("Price", converter: new PriceToGBPConverter ()));
            // When Price compares equal to "0", the text becomes the localised Free string in
            // upper case. A binding to "." with a string source yields that string itself, so the
            // converter receives the resource text.
            priceLabel.Triggers.Add (new DataTrigger (typeof (Label)) {
                Binding = new Binding ("Price"),
                Value = "0",
                Setters = {
                    new Setter {
                        Property = Label.TextProperty,
                        Value = new Binding (".", converter: upperCaseConverter, source: AppResources.Free)
                    }
                }
            });

            var imageStack = new StackLayout {
                Margin = new Thickness (20, 20, 0, 20),
                Children = { ticketImage, priceLabel }
            };
            // Row 0, column 0 of ticketGrid is the Auto-width column, so the image stack sets that
            // column's width.
            Grid.SetRow (imageStack, 0);
            Grid.SetColumn (imageStack, 0);

            // Details column
            var nameLabel = new Label { StyleClass = new[] { "TicketTitle" } };
            nameLabel.SetBinding (Label.TextProperty, new Binding ("Name"));

            var codeLabel = new Label { StyleClass = new[] { "TicketText" } };
            // TicketCode is inserted into a localised format string, so that resource must contain
            // a placeholder for the value.
            codeLabel.SetBinding (Label.TextProperty, new Binding ("TicketCode", stringFormat: AppResources.TicketIdTitleStringFormat));

            var purchasedLabel = new Label { StyleClass = new[] { "TicketText" } };
            purchasedLabel.SetBinding (Label.TextProperty, new Binding ("PurchasedDate", stringFormat: AppResources.PurchasedTitleStringFormat));
            // This trigger watches a resource value, not a ticket property. When the
            // "HasOnlyFrequameNo" resource compares equal to "True", the date is shown with the
            // claimed format instead of the purchased one.
            purchasedLabel.Triggers.Add (new DataTrigger (typeof (Label)) {
                Binding = new Binding (".", source: LookupTicketResource ("HasOnlyFrequameNo")),
                Value = "True",
                Setters = {
                    new Setter {
                        Property = Label.TextProperty,
                        Value = new Binding ("PurchasedDate", stringFormat: AppResources.ClaimedTitleStringFormat)
                    }
                }
            });

            // Starts hidden; only the MultiTrigger below makes it visible.
            var tripsRemainingLabel = new Label {
                FontAttributes = FontAttributes.Bold,
                StyleClass = new[] { "TicketTitle" },
                IsVisible = false
            };
            tripsRemainingLabel.SetBinding (Label.TextProperty, new Binding ("ActivationsRemaining", converter: new TripsRemainingConverter ()));
            // Both conditions must hold at once. A single-trip ticket, or a multi-trip one with no
            // activations left, keeps the label hidden.
            tripsRemainingLabel.Triggers.Add (new MultiTrigger (typeof (Label)) {
                Conditions = {
                    new BindingCondition { Binding = new Binding ("IsMultiTrip"), Value = "True" },
                    new BindingCondition { Binding = new Binding ("HasActivationsRemaining"), Value = "True" }
                },
                Setters = {
                    new Setter { Property = VisualElement.IsVisibleProperty, Value = true }
                }
            });

            var detailsStack = new StackLayout {
                Spacing = 5,
                Margin = new Thickness (20),
                Children = { nameLabel, codeLabel, purchasedLabel, tripsRemainingLabel }
            };
            Grid.SetRow (detailsStack, 0);
            Grid.SetColumn (detailsStack, 1);

            // Spans both columns of row 1, so it sits between the image and details row and the
            // action bar.
            var activatedBookedTickets = new ActivatedBookedTickets ();
            Grid.SetRow (activatedBookedTickets, 1);
            Grid.SetColumnSpan (activatedBookedTickets, 2);

            // Action bar
            var actionSeparator = new BoxView { BackgroundColor = (Color)LookupTicketResource ("ColorSeperator") };
            // Row 0 of actionGrid has a fixed height of 1, so this BoxView draws as a one-unit
            // divider above the buttons.
            Grid.SetRow (actionSeparator, 0);

            var giftImage = new Image {
                WidthRequest = 24,
                HeightRequest = 24
            };
            // The icon is built from the "fas, gift" string by the FontAwesome converter, with the
            // primary colour as the converter parameter. The trigger below rebuilds it in white
            // for recent tickets.
            giftImage.SetBinding (Image.SourceProperty, new Binding (".", converter: fontAwesomeConverter, converterParameter: LookupTicketResource ("ColorPrimary"), source: "fas, gift"));
            giftImage.Triggers.Add (new DataTrigger (typeof (Image)) {
                Binding = new Binding ("IsRecent"),
                Value = "true",
                Setters = {
                    new Setter {
                        Property = Image.SourceProperty,
                        Value = new Binding (".", converter: fontAwesomeConverter, converterParameter: "White", source: "fas, gift")
                    }
                }
            });

            var giftLabel = new Label {
                Text = "GIFT",
                TextColor = (Color)LookupTicketResource ("ColorPrimary"),
                CharacterSpacing = 1,
                FontFamily = (OnPlatform<string>)LookupTicketResource ("FontDefaultBold")
            };
            // For a recent ticket, the action bar's background becomes the primary colour, so the
            // gift icon and text switch to white to stay visible.
            giftLabel.Triggers.Add (new DataTrigger (typeof (Label)) {
                Binding = new Binding ("IsRecent"),
                Value = "true",
                Setters = {
                    new Setter { Property = Label.TextColorProperty, Value = Color.White }
                }
            });

            var giftStack = new StackLayout {
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness (15),
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                Children = { giftImage, giftLabel }
            };
            Grid.SetColumn (giftStack, 0);
            // The whole gift button is hidden unless the ticket's CanGift is true. The activate
            // button then takes the full width through its Star column.
            giftStack.SetBinding (VisualElement.IsVisibleProperty, new Binding ("CanGift"));
            var giftTap = new TapGestureRecognizer ();
            // The command comes from the page element and the parameter is the ticket itself, so
            // the handler knows which ticket was tapped.
            giftTap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("GiftTicket_Command", source: currentPage));
            giftTap.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("."));
            giftStack.GestureRecognizers.Add (giftTap);

            var activateImage = new Image {
                WidthRequest = 24,
                HeightRequest = 24
            };
            activateImage.SetBinding (Image.SourceProperty, new Binding (".", converter: fontAwesomeConverter, converterParameter: "White", source: "fas, check-circle"));

            var activateLabel = new Label {
                TextColor = Color.White,
                CharacterSpacing = 1,
                FontFamily = (OnPlatform<string>)LookupTicketResource ("FontDefaultBold")
            };
            activateLabel.SetBinding (Label.TextProperty, new Binding (".", converter: upperCaseConverter, source: AppResources.ActivateTicket));
            // Single tickets read "activate ticket"; multi-trip tickets switch to the "activate
            // trip" wording.
            activateLabel.Triggers.Add (new DataTrigger (typeof (Label)) {
                Binding = new Binding ("IsMultiTrip"),
                Value = "True",
                Setters = {
                    new Setter {
                        Property = Label.TextProperty,
                        Value = new Binding (".", converter: upperCaseConverter, source: AppResources.ActivateTrip)
                    }
                }
            });

            var activateContent = new StackLayout {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                HorizontalOptions = LayoutOptions.Center,
                Children = { activateImage, activateLabel }
            };

            var activateStack = new StackLayout {
                Padding = new Thickness (15),
                BackgroundColor = (Color)LookupTicketResource ("ColorPrimary"),
                Children = { activateContent }
            };
            Grid.SetColumn (activateStack, 1);
            var activateTap = new TapGestureRecognizer ();
            // Tapping activate runs the page's TicketTapped_Command with this ticket as the
            // parameter.
            activateTap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("TicketTapped_Command", source: currentPage));
            activateTap.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("."));
            activateStack.GestureRecognizers.Add (activateTap);

            // The gift column is Auto and the activate column Star, so the activate button fills
            // whatever width the gift button leaves.
            var buttonsGrid = new Grid {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Children = { giftStack, activateStack }
            };
            Grid.SetRow (buttonsGrid, 1);

            // The bar starts hidden and is only shown through the triggers added below.
            var actionGrid = new Grid {
                IsVisible = false,
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength (1) },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Children = { actionSeparator, buttonsGrid }
            };
            Grid.SetRow (actionGrid, 2);
            Grid.SetColumnSpan (actionGrid, 2);
            // The bar is shown only when DateCanActivateState compares equal to "OK".
            actionGrid.Triggers.Add (new DataTrigger (typeof (Grid)) {
                Binding = new Binding ("DateCanActivateState"),
                Value = "OK",
                Setters = {
                    new Setter { Property = VisualElement.IsVisibleProperty, Value = true }
                }
            });
            // This sets the same property as the trigger above, to hide the bar for a multi-trip
            // ticket whose ActivationsRemaining is 0.
            actionGrid.Triggers.Add (new MultiTrigger (typeof (Grid)) {
                Conditions = {
                    new BindingCondition { Binding = new Binding ("IsMultiTrip"), Value = "true" },
                    new BindingCondition { Binding = new Binding ("ActivationsRemaining"), Value = "0" }
                },
                Setters = {
                    new Setter { Property = VisualElement.IsVisibleProperty, Value = false }
                }
            });
            // Recent tickets get a primary-coloured bar. This pairs with the white gift icon and
            // text triggers above.
            actionGrid.Triggers.Add (new DataTrigger (typeof (Grid)) {
                Binding = new Binding ("IsRecent"),
                Value = "true",
                Setters = {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = LookupTicketResource ("ColorPrimary") }
                }
            });

            // It shares row 2 with the action bar and is added after it, so it is drawn on top.
            // InputTransparent lets taps reach the buttons underneath.
            var dateCanActivateStateMessage = new DateCanActivateStateMessage { InputTransparent = true };
            Grid.SetRow (dateCanActivateStateMessage, 2);
            Grid.SetColumnSpan (dateCanActivateStateMessage, 2);

            // Card
            var ticketGrid = new Grid {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Children = { imageStack, detailsStack, activatedBookedTickets, actionGrid, dateCanActivateStateMessage }
            };

            // The inner corner radius of 7 sits inside the outer radius of 8 with 1 unit of
            // padding between them.
            var innerFrame = new Frame {
                HasShadow = false,
                Padding = new Thickness (0),
                CornerRadius = 7,
                BorderColor = Color.Transparent,
                Content = ticketGrid
            };

            // The outer frame's separator-coloured background shows only through its 1-unit
            // padding, drawing a thin rounded border around the inner frame.
            var outerFrame = new Frame {
                Margin = new Thickness (15, 0, 15, 15),
                BorderColor = Color.Transparent,
                HasShadow = false,
                CornerRadius = 8,
                Padding = new Thickness (1),
                BackgroundColor = (Color)LookupTicketResource ("ColorSeperator"),
                Content = innerFrame
            };

            var cardGrid = new Grid {
                BackgroundColor = Color.Transparent,
                Children = { outerFrame }
            };
            // Recent tickets get a white strip behind the card instead of a transparent one.
            cardGrid.Triggers.Add (new DataTrigger (typeof (Grid)) {
                Binding = new Binding ("IsRecent"),
                Value = "true",
                Setters = {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White }
                }
            });

            var recentSeparator = new BoxView {
                HeightRequest = 1,
                BackgroundColor = (Color)LookupTicketResource ("ColorSeperator")
            };
            // The one-unit line under the card appears only for recent tickets.
            recentSeparator.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsRecent"));

            return new ViewCell {
                View = new StackLayout {
                    Spacing = 0,
                    Children = { cardGrid, recentSeparator }
                }
            };
        }

        /// <summary>
        /// Resolves a resource key by checking the page's own Resources first, so page-level values
        /// override application-wide ones.
        /// </summary>
        object LookupTicketResource (string key)
        {
            if (Resources != null && Resources.TryGetValue (key, out var value))
                return value;
            // The application dictionary is read with its indexer, not TryGetValue, so a key
            // missing from both dictionaries is not turned into null here.
            return Application.Current.Resources [key];
        }
    }
}
