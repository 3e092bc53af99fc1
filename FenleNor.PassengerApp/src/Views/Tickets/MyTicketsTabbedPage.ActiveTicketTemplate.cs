/*
 * Builds in code the list cell for one active ticket: a rounded card with a price column and a
 * details column, then a thin separator and an activated-tickets view. Each call to
 * LoadDataTemplate creates a new ViewCell, whose bindings read the ticket item the list assigns to
 * that cell. Colours, a converter and a flag come from FindStaticResource, which looks first in
 * the resources of parentValues and then in the application's resources. Set parentValues before
 * loading if page-level resources should take precedence.
 */
using System.Collections.Generic;
using Dralenix.App.Converters;
using Dralenix.App.Resources;
using FenleNor.PassengerApp.Views.Templates;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.Views.Tickets
{
    public partial class MyTicketsTabbedPage : Dralenix.App.Controls.CustomTabbedPage
    {
        private sealed partial class hx
        {
            /// <summary>
            /// Searched in array order, so the first VisualElement whose Resources holds the key
            /// wins. Entries that are not VisualElements are skipped. When this is null, only
            /// application resources are consulted.
            /// </summary>
            internal object[] parentValues;
            internal MyTicketsTabbedPage root;

            /// <summary>
            /// Returns a new ViewCell as an object. The keys ColorSeperator, ColorSuccess,
            /// stringToUpperCaseStringConverter and HasOnlyFrequameNo must all resolve, or
            /// FindStaticResource throws and no cell is produced.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();

                // The outer frame's 1-unit padding and separator-coloured background show as a
                // 1-unit border around the inner frame. The inner corner radius is 7 rather than 8
                // so its curve sits inside that border.
                var outerFrame = new Frame
                {
                    Margin = new Thickness(15d, 0d, 15d, 15d),
                    BorderColor = Color.Transparent,
                    HasShadow = false,
                    CornerRadius = 8f,
                    Padding = new Thickness(1d),
                    BackgroundColor = (Color)FindStaticResource("ColorSeperator")
                };

                var innerFrame = new Frame
                {
                    HasShadow = false,
                    Padding = new Thickness(0d),
                    CornerRadius = 7f,
                    BorderColor = Color.Transparent
                };

                // Column 0 is sized to the price column and column 1 takes the remaining width.
                // Row 0 holds the content, row 1 is fixed at 1 unit for the separator, and row 2
                // holds the activated tickets.
                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1d) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var priceStack = new StackLayout
                {
                    Margin = new Thickness(20d, 20d, 0d, 20d)
                };
                Grid.SetColumn(priceStack, 0);

                var ticketImage = new Image
                {
                    WidthRequest = 54d,
                    HeightRequest = 54d,
                    Aspect = Aspect.AspectFill,
                    HorizontalOptions = LayoutOptions.Center
                };
                ticketImage.SetBinding(Image.SourceProperty, new Binding("Image"));
                priceStack.Children.Add(ticketImage);

                var priceLabel = new Label
                {
                    StyleClass = new List<string> { "TicketText", "Center", "Bold" }
                };
                // The price is normally shown through PriceToGBPConverter.
                priceLabel.SetBinding(Label.TextProperty, new Binding("Price", converter: new PriceToGBPConverter()));
                // When Price matches "0", the trigger replaces the converted price. With path "."
                // and AppResources.Free as its source, the replacement binding yields the
                // localized free text, upper-cased by the resource converter.
                var freePriceTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("Price"),
                    Value = "0"
                };
                freePriceTrigger.Setters.Add(new Setter
                {
                    Property = Label.TextProperty,
                    Value = new Binding(".", converter: (IValueConverter)FindStaticResource("stringToUpperCaseStringConverter"), source: AppResources.Free)
                });
                priceLabel.Triggers.Add(freePriceTrigger);
                priceStack.Children.Add(priceLabel);
                grid.Children.Add(priceStack);

                var detailsStack = new StackLayout
                {
                    Spacing = 5d,
                    Margin = new Thickness(20d)
                };
                Grid.SetColumn(detailsStack, 1);

                var statusFrame = new Frame
                {
                    StyleClass = new List<string> { "TicketStatus" },
                    BackgroundColor = (Color)FindStaticResource("ColorSuccess")
                };
                var statusLabel = new Label
                {
                    Text = AppResources.Active,
                    StyleClass = new List<string> { "TicketStatus" }
                };
                statusFrame.Content = statusLabel;
                detailsStack.Children.Add(statusFrame);

                var nameLabel = new Label
                {
                    StyleClass = new List<string> { "TicketTitle" }
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                detailsStack.Children.Add(nameLabel);

                var ticketCodeLabel = new Label
                {
                    StyleClass = new List<string> { "TicketText" }
                };
                // The ticket code is inserted into the localized format string, so the label
                // wording lives in resources.
                ticketCodeLabel.SetBinding(Label.TextProperty, new Binding("TicketCode", stringFormat: AppResources.TicketIdTitleStringFormat));
                detailsStack.Children.Add(ticketCodeLabel);

                var purchasedLabel = new Label
                {
                    StyleClass = new List<string> { "TicketText" }
                };
                // The "purchased" format is the default text; the trigger below can swap it for
                // the "claimed" format.
                purchasedLabel.SetBinding(Label.TextProperty, new Binding("PurchasedDate", stringFormat: AppResources.PurchasedTitleStringFormat));
                // HasOnlyFrequameNo is read once, as a static resource, when the template loads.
                // The "claimed" wording therefore does not follow later changes to that value
                // unless the resource object itself raises change notifications.
                var onlyFrequameNoTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding(".", source: FindStaticResource("HasOnlyFrequameNo")),
                    Value = "True"
                };
                // The setter rebinds PurchasedDate through the claimed format, so the same date is
                // shown with different wording.
                onlyFrequameNoTrigger.Setters.Add(new Setter
                {
                    Property = Label.TextProperty,
                    Value = new Binding("PurchasedDate", stringFormat: AppResources.ClaimedTitleStringFormat)
                });
                purchasedLabel.Triggers.Add(onlyFrequameNoTrigger);
                detailsStack.Children.Add(purchasedLabel);

                // The label starts hidden and is shown only while the MultiTrigger below is
                // active.
                var tripsRemainingLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    StyleClass = new List<string> { "TicketTitle" },
                    IsVisible = false
                };
                // The text is produced from ActivationsRemaining by TripsRemainingConverter, even
                // while the label is hidden.
                tripsRemainingLabel.SetBinding(Label.TextProperty, new Binding("ActivationsRemaining", converter: new TripsRemainingConverter()));
                // The MultiTrigger applies only when both conditions match. For example, a
                // multi-trip ticket whose HasActivationsRemaining is false keeps the label hidden.
                var multiTripTrigger = new MultiTrigger(typeof(Label));
                multiTripTrigger.Conditions.Add(new BindingCondition
                {
                    Binding = new Binding("IsMultiTrip"),
                    Value = "True"
                });
                multiTripTrigger.Conditions.Add(new BindingCondition
                {
                    Binding = new Binding("HasActivationsRemaining"),
                    Value = "True"
                });
                multiTripTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.IsVisibleProperty,
                    Value = true
                });
                tripsRemainingLabel.Triggers.Add(multiTripTrigger);
                detailsStack.Children.Add(tripsRemainingLabel);
                grid.Children.Add(detailsStack);

                // The separator fills the 1-unit row 1 and spans both columns, giving a full-width
                // line.
                var separator = new BoxView
                {
                    BackgroundColor = (Color)FindStaticResource("ColorSeperator")
                };
                Grid.SetRow(separator, 1);
                Grid.SetColumnSpan(separator, 2);
                grid.Children.Add(separator);

                // Takes row 2 across both columns. As part of the cell, it inherits the cell's
                // binding context.
                var activatedTickets = new ActivatedBookedTickets();
                Grid.SetRow(activatedTickets, 2);
                Grid.SetColumnSpan(activatedTickets, 2);
                grid.Children.Add(activatedTickets);

                // The views nest as grid, inner frame, outer frame, then cell.
                innerFrame.Content = grid;
                outerFrame.Content = innerFrame;
                cell.View = outerFrame;
                return cell;
            }

            /// <summary>
            /// Looks up a resource by key. The parent resources are checked before the
            /// application's, so a key defined in both places resolves to the parent's value.
            /// </summary>
            private object FindStaticResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (object parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
                        {
                            return value;
                        }
                    }
                }

                // If Application.Current is null, this check fails and the method falls through to
                // the exception.
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out object applicationValue))
                {
                    return applicationValue;
                }

                // A missing key throws an exception that stops LoadDataTemplate rather than
                // returning null, so the Color and IValueConverter casts never receive null.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
