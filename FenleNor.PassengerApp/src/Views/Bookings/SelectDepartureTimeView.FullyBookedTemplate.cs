/*
 * Builds the list cell for a departure that has no seats left. An outer frame draws a
 * separator-coloured edge around an inner white card with three rows: a 52-unit header, a 1-unit
 * divider and an auto-sized booking summary. Most bindings read paths under DepartureInfo from the
 * cell's own binding context. The extra-capacity link instead reads the enclosing page's binding
 * context. The page in root must be set before the template is loaded, because its resources are
 * looked up while the cell is built.
 */
using System.Collections.Generic;
using Dralenix.App.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Markup;

namespace FenleNor.PassengerApp.Views.Bookings
{
    public partial class SelectDepartureTimeView : ContentPage
    {
        /// <summary>
        /// Builds the card of a departure with no seats left (the FullyBookedTemplate). The card
        /// is built in code so it can use the page's resources.
        /// </summary>
        sealed class FullyBookedTemplateLoader
        {
            internal object[] parentValues;
            /// <summary>
            /// Page whose static resources supply the "ColorSeperator" colour. It is dereferenced
            /// twice during LoadDataTemplate, so it must be assigned before that call.
            /// </summary>
            internal SelectDepartureTimeView root;

            /// <summary>
            /// Each call builds and returns a new ViewCell with its own view tree, so no controls
            /// are shared between list items. The result is typed as object.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // The outer frame's 1-unit padding lets its separator-coloured background show as
                // a thin border around the inner frame. The inner corner radius is 7, one less
                // than the outer 8, so the two curves stay the same distance apart. Both border
                // colours are transparent, so this padding edge is the only visible outline.
                return new ViewCell()
                {
                    View = new Frame
                    {
                        Margin = new Thickness(15, 0, 15, 15),
                        BackgroundColor = (Color) root.FindStaticResource("ColorSeperator"),
                        BorderColor = Color.Transparent,
                        HasShadow = false,
                        CornerRadius = 8,
                        Padding = 1,
                        Content = new Frame
                        {
                            HasShadow = false,
                            Padding = 0,
                            CornerRadius = 7,
                            BorderColor = Color.Transparent,
                            Content = new Grid
                            {
                                BackgroundColor = Color.White,
                                RowDefinitions =
                                {
                                    new RowDefinition { Height = new GridLength(52, GridUnitType.Absolute) },
                                    new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) },
                                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                                },
                                Children =
                                {
                                    //headr
                                    new StackLayout
                                    {
                                        // The header lays out the departure time on the left and
                                        // the status labels on the right. Because row 0 has a
                                        // fixed height of 52, centring vertically keeps the
                                        // content in the middle of that band.
                                        Orientation = StackOrientation.Horizontal,
                                        Spacing = 10,
                                        VerticalOptions = LayoutOptions.Center,
                                        Margin = new Thickness(15, 0),
                                        Children =
                                        {
                                            new Label
                                            {
                                                // The time binds through the "{0:HH:mm}" format, a
                                                // 24-hour clock. For example, a departure at 7:30 PM
                                                // is shown as "19:30".
                                                HorizontalOptions = LayoutOptions.Start,
                                                StyleClass = new List<string>{"Bold", "ExtraMuted"},
                                                FontSize = 24,  
                                                VerticalTextAlignment = TextAlignment.Center,
                                            }.Bind(Label.TextProperty, "DepartureInfo.DepartureTime", stringFormat: "{0:HH:mm}"),
                                            new StackLayout
                                            {
                                                Orientation = StackOrientation.Vertical,
                                                HorizontalOptions = LayoutOptions.EndAndExpand,
                                                Spacing =  0,
                                                Children =
                                                {
                                                    new Label
                                                    {
                                                        // The "fully booked" label is always shown. The
                                                        // label below it is shown only while
                                                        // HasRegisterExtraCapacity is true on the page's
                                                        // binding context. That value is reached by finding
                                                        // the ancestor ContentPage, since the cell's own
                                                        // context is the departure item rather than the
                                                        // page's model.
                                                        HorizontalOptions = LayoutOptions.EndAndExpand,
                                                        StyleClass = new List<string>{"ListText", "ExtraMuted"},
                                                        Text = AppResources.FullyBooked,
                                                        VerticalTextAlignment = TextAlignment.Center
                                                    },
                                                    new Label
                                                    {
                                                        StyleClass = new List<string>{"ListText", "Primary"},
                                                        Text =  AppResources.RegisterExtraCapacity
                                                    }
                                                    .Bind(VisualElement.IsVisibleProperty, "BindingContext.HasRegisterExtraCapacity", 
                                                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(ContentPage)))
                                                }
                                            }
                                        }
                                    }.Row(0),
                                    //seperator
                                    new BoxView{ 
                                        BackgroundColor = (Color) root.FindStaticResource("ColorSeperator")
                                    }.Row(1),
                                    new Templates.BookingSummary
                                    {
                                        Padding = new Thickness(15),
                                        StyleClass = new List<string> {"Muted"}
                                    }
                                    .Row(2)
                                    .Bind(Templates.BookingSummary.DepartureTimeProperty, "DepartureInfo.DepartureTime")
                                    .Bind(Templates.BookingSummary.ArrivalTimeProperty, "DepartureInfo.ArrivalTime")
                                    .Bind(Templates.BookingSummary.OriginProperty, "DepartureInfo.Origin")
                                    .Bind(Templates.BookingSummary.DestinationProperty, "DepartureInfo.Destination"),
                                }
                            }
                        }
                    },
                };
            }
        }
    }
}
