/*
 * Builds in code the list cell for one ticket: a ViewCell whose two nested frames hold a
 * three-row, two-column grid of image, price, details, a divider and a footer. Resources are read
 * through FindResource, and the page element named "CurrentPage" through FindReference, which both
 * search parentValues, so that array must be filled before LoadDataTemplate runs. Item bindings
 * (Image, Price, Name, Content, Terms, SoldOut) read from each cell's own binding context.
 * HasSplitFares and ShowTermsCommand are read through the page's BindingContext instead. Triggers
 * swap the price text, the footer icon and the footer label, and the SoldOut flag picks which of
 * two overlapping footers is shown.
 */
namespace FenleNor.PassengerApp.Views.Tickets
{
    using System.Collections.Generic;
    using Dralenix.App.Converters;
    using Dralenix.App.Resources;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;

    public partial class TicketsPage : ContentPage
    {
        private sealed partial class jv
        {
            /// <summary>
            /// Searched in order by both lookup helpers; it must be non-null before
            /// LoadDataTemplate is called, because each helper runs foreach over it directly and a
            /// null array throws NullReferenceException.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Builds a new cell on each call. All resource and reference lookups run before any
            /// view is created, so a missing key throws KeyNotFoundException before anything is
            /// built.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Kept as an object and used as a binding Source with "BindingContext." paths, so
                // those bindings reach the page's view model rather than the ticket item.
                object currentPage = FindReference("CurrentPage");
                IValueConverter fontAwesomeConverter = (IValueConverter)FindResource("FontAwesomeConverter");
                IValueConverter upperCaseConverter = (IValueConverter)FindResource("stringToUpperCaseStringConverter");
                object colorPrimary = FindResource("ColorPrimary");
                object colorDanger = FindResource("ColorDanger");
                // The cast to OnPlatform<string> followed by assignment to string uses
                // OnPlatform's implicit conversion, which yields the value for the running
                // platform.
                string fontDefaultBold = (OnPlatform<string>)FindResource("FontDefaultBold");
                // Captured once here; the fares label triggers bind to this object itself with
                // path ".", so replacing the dictionary entry later does not change what those
                // bindings see.
                object hasOnlyFrequameNo = FindResource("HasOnlyFrequameNo");

                Image ticketImage = new Image
                {
                    WidthRequest = 54,
                    HeightRequest = 54,
                    Aspect = Aspect.AspectFill,
                    HorizontalOptions = LayoutOptions.Center
                };
                ticketImage.SetBinding(Image.SourceProperty, new Binding { Path = "Image" });

                Label priceLabel = new Label
                {
                    StyleClass = new List<string> { "TicketText", "Center", "Bold" }
                };
                // A new PriceToGBPConverter is created for each cell rather than taken from
                // resources.
                priceLabel.SetBinding(Label.TextProperty, new Binding
                {
                    Path = "Price",
                    Converter = new PriceToGBPConverter()
                });
                // The price is shown only while the page's HasSplitFares is true, whatever the
                // item's own price.
                priceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding
                {
                    Path = "BindingContext.HasSplitFares",
                    Source = currentPage
                });
                // When the item's Price matches "0", the trigger replaces the converted price with
                // the Free resource text; once Price no longer matches, the trigger's setter is
                // undone and the binding above applies again.
                priceLabel.Triggers.Add(new DataTrigger(typeof(Label))
                {
                    Binding = new Binding
                    {
                        Path = "Price"
                    },
                    Value = "0",
                    Setters =
                    {
                        new Setter
                        {
                            // Path "." with a string Source makes the bound value the string
                            // itself, so the converter runs on it. For example, with Source
                            // AppResources.Free, the label shows that resource text in upper case.
                            // The other labels use the same pattern.
                            Property = Label.TextProperty,
                            Value = new Binding
                            {
                                Path = ".",
                                Source = AppResources.Free,
                                Converter = upperCaseConverter
                            }
                        }
                    }
                });

                // Left margin 20 and zero right margin; the details stack's own margin of 20
                // supplies the gap between the two columns.
                StackLayout ticketStack = new StackLayout
                {
                    Margin = new Thickness(20, 20, 0, 20),
                    Children =
                    {
                        ticketImage,
                        priceLabel
                    }
                };
                // Row and column are set as attached properties here; Children.Add at the end adds
                // each view without positions, so these values decide where it sits.
                Grid.SetRow(ticketStack, 0);
                Grid.SetColumn(ticketStack, 0);

                Label nameLabel = new Label
                {
                    StyleClass = new List<string> { "TicketTitle" }
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding { Path = "Name" });

                Label contentLabel = new Label
                {
                    StyleClass = new List<string> { "TicketText" }
                };
                contentLabel.SetBinding(Label.TextProperty, new Binding { Path = "Content" });

                Button termsButton = new Button
                {
                    Text = AppResources.TermsAndConditions,
                    HorizontalOptions = LayoutOptions.Start,
                    StyleClass = new List<string> { "Text" },
                    FontSize = 13
                };
                // The icon comes from the FontAwesomeConverter resource, applied to the literal
                // glyph string with the primary colour as its parameter.
                termsButton.SetBinding(Button.ImageSourceProperty, new Binding
                {
                    Path = ".",
                    Source = "fas, info-circle",
                    Converter = fontAwesomeConverter,
                    ConverterParameter = colorPrimary
                });
                // The command belongs to the page's view model, while its parameter is this item's
                // Terms, so one shared command receives the tapped ticket's terms.
                termsButton.SetBinding(Button.CommandProperty, new Binding
                {
                    Path = "BindingContext.ShowTermsCommand",
                    Source = currentPage
                });
                termsButton.SetBinding(Button.CommandParameterProperty, new Binding { Path = "Terms" });

                StackLayout detailsStack = new StackLayout
                {
                    Spacing = 7,
                    Margin = new Thickness(20),
                    Children =
                    {
                        nameLabel,
                        contentLabel,
                        termsButton
                    }
                };
                Grid.SetRow(detailsStack, 0);
                Grid.SetColumn(detailsStack, 1);

                // Placed in row 1, whose height is 1, and spans both columns, so it draws a
                // one-unit divider across the card.
                BoxView separator = new BoxView
                {
                    BackgroundColor = (Color)FindResource("ColorSeperator")
                };
                Grid.SetRow(separator, 1);
                Grid.SetColumnSpan(separator, 2);

                Image faresImage = new Image
                {
                    WidthRequest = 24,
                    HeightRequest = 24
                };
                faresImage.SetBinding(Image.SourceProperty, new Binding
                {
                    Path = ".",
                    Source = "fas, ticket-alt",
                    Converter = fontAwesomeConverter,
                    ConverterParameter = colorPrimary
                });
                // While the page's HasSplitFares matches "True", the icon switches from the ticket
                // glyph to the basket glyph, keeping the same colour parameter.
                faresImage.Triggers.Add(new DataTrigger(typeof(Image))
                {
                    Binding = new Binding
                    {
                        Path = "BindingContext.HasSplitFares",
                        Source = currentPage
                    },
                    Value = "True",
                    Setters =
                    {
                        new Setter
                        {
                            Property = Image.SourceProperty,
                            Value = new Binding
                            {
                                Path = ".",
                                Source = "fas, shopping-basket",
                                Converter = fontAwesomeConverter,
                                ConverterParameter = colorPrimary
                            }
                        }
                    }
                });

                // The text defaults to the upper-cased ViewFares resource; the two MultiTriggers
                // below replace it only when both of their conditions hold.
                Label faresLabel = new Label
                {
                    TextColor = (Color)colorPrimary,
                    CharacterSpacing = 1,
                    FontFamily = fontDefaultBold
                };
                faresLabel.SetBinding(Label.TextProperty, new Binding
                {
                    Path = ".",
                    Source = AppResources.ViewFares,
                    Converter = upperCaseConverter
                });
                // Claim case: the page has split fares and HasOnlyFrequameNo matches "True". The
                // second conditions of this trigger and the next one need different values, so at
                // most one of the two applies at a time.
                faresLabel.Triggers.Add(new MultiTrigger(typeof(Label))
                {
                    Conditions =
                    {
                        new BindingCondition
                        {
                            Binding = new Binding
                            {
                                Path = "BindingContext.HasSplitFares",
                                Source = currentPage
                            },
                            Value = "True"
                        },
                        new BindingCondition
                        {
                            Binding = new Binding
                            {
                                Path = ".",
                                Source = hasOnlyFrequameNo
                            },
                            Value = "True"
                        }
                    },
                    Setters =
                    {
                        new Setter
                        {
                            Property = Label.TextProperty,
                            Value = new Binding
                            {
                                Path = ".",
                                Source = AppResources.ClaimTickets,
                                Converter = upperCaseConverter
                            }
                        }
                    }
                });
                // Buy applies with split fares when not all tickets are free. If
                // HasOnlyFrequameNo matches neither "True" nor "False", the label keeps "view
                // fares".
                faresLabel.Triggers.Add(new MultiTrigger(typeof(Label))
                {
                    Conditions =
                    {
                        new BindingCondition
                        {
                            Binding = new Binding
                            {
                                Path = "BindingContext.HasSplitFares",
                                Source = currentPage
                            },
                            Value = "True"
                        },
                        new BindingCondition
                        {
                            Binding = new Binding
                            {
                                Path = ".",
                                Source = hasOnlyFrequameNo
                            },
                            Value = "False"
                        }
                    },
                    Setters =
                    {
                        new Setter
                        {
                            Property = Label.TextProperty,
                            Value = new Binding
                            {
                                Path = ".",
                                Source = AppResources.BuyTickets,
                                Converter = upperCaseConverter
                            }
                        }
                    }
                });

                // Shares grid row 2 with the sold-out stack. Their visibility bindings on SoldOut
                // are opposite, so normally only one footer shows.
                StackLayout faresStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(15),
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 10,
                    Children =
                    {
                        faresImage,
                        faresLabel
                    }
                };
                Grid.SetRow(faresStack, 2);
                Grid.SetColumnSpan(faresStack, 2);
                // Visibility is the inverse of SoldOut: SoldOut true becomes false through
                // BoolInverseConverter, which hides this stack while the sold-out stack appears.
                // FallbackValue applies when the binding cannot resolve SoldOut on the item.
                faresStack.SetBinding(VisualElement.IsVisibleProperty, new Binding
                {
                    Path = "SoldOut",
                    Converter = (IValueConverter)FindResource("BoolInverseConverter"),
                    FallbackValue = "true"
                });

                Image soldOutImage = new Image
                {
                    WidthRequest = 24,
                    HeightRequest = 24
                };
                // Same converter as the other icons, but with the danger colour as parameter,
                // which matches the label's TextColor.
                soldOutImage.SetBinding(Image.SourceProperty, new Binding
                {
                    Path = ".",
                    Source = "fas, ban",
                    Converter = fontAwesomeConverter,
                    ConverterParameter = colorDanger
                });

                Label soldOutLabel = new Label
                {
                    TextColor = (Color)colorDanger,
                    CharacterSpacing = 1,
                    FontFamily = fontDefaultBold
                };
                soldOutLabel.SetBinding(Label.TextProperty, new Binding
                {
                    Path = ".",
                    Source = AppResources.SoldOut,
                    Converter = upperCaseConverter
                });

                StackLayout soldOutStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(15),
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 10,
                    Children =
                    {
                        soldOutImage,
                        soldOutLabel
                    }
                };
                Grid.SetRow(soldOutStack, 2);
                Grid.SetColumnSpan(soldOutStack, 2);
                // Bound to SoldOut directly with no converter, so it is the counterpart of the
                // fares stack; the fallback keeps it hidden when SoldOut cannot be resolved.
                soldOutStack.SetBinding(VisualElement.IsVisibleProperty, new Binding
                {
                    Path = "SoldOut",
                    FallbackValue = "false"
                });

                // Column 0 is sized to the image and price stack, and column 1 takes the remaining
                // width. The rows are content height, a one-unit divider, then the footer height.
                Grid grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition
                        {
                            Width = GridLength.Auto
                        },
                        new ColumnDefinition
                        {
                            Width = GridLength.Star
                        }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition
                        {
                            Height = GridLength.Auto
                        },
                        new RowDefinition
                        {
                            Height = 1
                        },
                        new RowDefinition
                        {
                            Height = GridLength.Auto
                        }
                    }
                };
                // Views added later are drawn on top. The two footers overlap in the same cell, so
                // their visibility bindings alone decide which one is seen.
                grid.Children.Add(ticketStack);
                grid.Children.Add(detailsStack);
                grid.Children.Add(separator);
                grid.Children.Add(faresStack);
                grid.Children.Add(soldOutStack);

                // The outer frame has padding 1 and the separator colour as its background, with
                // radius 8. The inner frame with radius 7 fills it, so a one-unit coloured rim
                // shows around the card, since 8 minus 1 gives 7 for the inner corners.
                return new ViewCell
                {
                    View = new Frame
                    {
                        Margin = new Thickness(15, 0, 15, 15),
                        BorderColor = Color.Transparent,
                        CornerRadius = 8,
                        Padding = new Thickness(1),
                        BackgroundColor = (Color)FindResource("ColorSeperator"),
                        HasShadow = false,
                        Content = new Frame
                        {
                            HasShadow = false,
                            Padding = new Thickness(0),
                            CornerRadius = 7,
                            BorderColor = Color.Transparent,
                            Content = grid
                        }
                    }
                };
            }

            /// <summary>
            /// Parents that are not VisualElements are skipped. If no parent holds the key,
            /// Application.Current's resources are tried when an application exists, and then
            /// KeyNotFoundException is thrown.
            /// </summary>
            private object FindResource(string key)
            {
                // Walks parentValues in the order given and returns the first dictionary that
                // holds the key, so a nearer element's entry shadows any later one.
                foreach (object parent in parentValues)
                {
                    if (parent is VisualElement element
                        && element.Resources.TryGetValue(key, out object value))
                    {
                        return value;
                    }
                }

                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                {
                    return appValue;
                }

                throw new KeyNotFoundException($"No resource found for key '{key}'.");
            }

            /// <summary>
            /// Checks the name scope of each BindableObject parent in array order and returns the
            /// first element found. Parents without a name scope are skipped, and
            /// KeyNotFoundException is thrown when no scope knows the name.
            /// </summary>
            private object FindReference(string name)
            {
                foreach (object parent in parentValues)
                {
                    if (parent is BindableObject bindable && NameScope.GetNameScope(bindable) is INameScope scope)
                    {
                        object value = scope.FindByName(name);
                        // A null result means this scope lacks the name, so the search goes on to
                        // the next parent rather than returning null.
                        if (value != null)
                        {
                            return value;
                        }
                    }
                }

                throw new KeyNotFoundException($"No element found with name '{name}'.");
            }
        }
    }
}
