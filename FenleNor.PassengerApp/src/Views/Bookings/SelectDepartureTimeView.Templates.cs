/*
 * Builds one tab of the departure time picker and the card for a departure that still has seats.
 * The constructor calls InitializeComponent first, which fills the named element fields, and then
 * sets a SelectDepartureTimeViewModel as binding context with IsLoading on. DefaultTemplateLoader
 * acts as the factory a DataTemplate calls once per row. Its views bind by path to the row's item,
 * so the same code serves every departure. root must be set before LoadDataTemplate runs, because
 * both separator colours are looked up through it.
 */
using System;
using System.Collections.Generic;
using Dralenix.App.Resources;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Dralenix.App.ViewModels.Travel;
using FenleNor.PassengerApp.ViewModels;
using FenleNor.PassengerApp.Views.Components;
using Xamarin.Forms;
using Xamarin.Forms.Markup;

namespace FenleNor.PassengerApp.Views.Bookings
{
    public partial class SelectDepartureTimeView : ContentPage
    {
        // The named elements InitializeComponent builds and registers.
        SelectDepartureTimeView CurrentPage;
        DatePicker PickerMe;
        EnsureProfileComponent EnsureProfileComponent;
        ModalComponent Modal;

        /// <summary>
        /// One tab of SelectDepartureTimeTabbedPage: the departures of one line between the pickup
        /// and the dropoff, on the day of <paramref name="from"/> and no later than
        /// <paramref name="to"/>.
        /// </summary>
        public SelectDepartureTimeView(string title, DateTime from, DateTime to, int lineId, BusStopViewModel pickup, BusStopViewModel dropoff, bool isOptionsEnabled)
        {
            InitializeComponent();

            // Only the start day, the pickup, the dropoff, the options switch and a
            // ServiceBaseItem carrying just the line id come from the caller. The other positions
            // are fixed nulls and constants.
            BindingContext = new SelectDepartureTimeViewModel(
                    null,
                    from,
                    null,
                    new ServiceBaseItem { LineId = lineId },
                    1,
                    pickup,
                    dropoff,
                    isOptionsEnabled,
                    0,
                    null,
                    null,
                    null,
                    1
            ) {
                // The object initializer runs after the view model's constructor, so Title,
                // MaximumDate and IsLoading replace whatever that constructor set. MaximumDate
                // carries the to parameter as the latest date.
                Title = title,
                MaximumDate = to,
                IsLoading = true
            };
        }

        /// <summary>
        /// Builds the card of a departure that still has seats (the DefaultTemplate): the time and
        /// the seats left, then the journey summary with its intermediate stops.
        /// </summary>
        sealed class DefaultTemplateLoader
        {
            internal object[] parentValues;
            /// <summary>
            /// The page whose FindStaticResource supplies ColorSeperator for the separator and the
            /// card border. It must be set before LoadDataTemplate is called.
            /// </summary>
            internal SelectDepartureTimeView root;

            internal object LoadDataTemplate()
            {
                // The HH:mm format gives 24-hour time, so a 7:30 PM departure shows as 19:30.
                var timeLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    StyleClass = new List<string> { "Bold" },
                    FontSize = 24,
                    VerticalTextAlignment = TextAlignment.Center
                }.Bind(Label.TextProperty, "DepartureInfo.DepartureTime", stringFormat: "{0:HH:mm}");

                // EndAndExpand pushes the seat count to the right end of the header. With
                // SeatsRemaining 3 the text reads "3 seats left", and the label shows only while
                // ShowSeatsRemaining is true.
                var seatsLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    StyleClass = new List<string> { "ListText", "Primary" },
                    VerticalTextAlignment = TextAlignment.Center
                }
                .Bind(Label.TextProperty, "SeatsRemaining", stringFormat: "{0} seats left")
                .Bind(VisualElement.IsVisibleProperty, "ShowSeatsRemaining");

                // The summary takes its times, ends and intermediate stops from the row's
                // DepartureInfo. Its padding of 15 and muted style set it apart from the header.
                var summary = new Templates.BookingSummary
                {
                    Padding = new Thickness(15),
                    StyleClass = new List<string> { "Muted" }
                }
                .Bind(Templates.BookingSummary.DepartureTimeProperty, "DepartureInfo.DepartureTime")
                .Bind(Templates.BookingSummary.ArrivalTimeProperty, "DepartureInfo.ArrivalTime")
                .Bind(Templates.BookingSummary.OriginProperty, "DepartureInfo.Origin")
                .Bind(Templates.BookingSummary.DestinationProperty, "DepartureInfo.Destination")
                .Bind(Templates.BookingSummary.StopsProperty, "DepartureInfo.Stops");

                var header = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 10,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(15, 0),
                    Children = { timeLabel, seatsLabel }
                };

                var separator = new BoxView
                {
                    BackgroundColor = (Color)root.FindStaticResource("ColorSeperator")
                };

                // There are three rows: a fixed 52-unit header, a 1-unit row that the BoxView
                // fills as the dividing line, and an auto-height row that grows with the summary's
                // stops.
                var grid = new Grid
                {
                    BackgroundColor = Color.White,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(52, GridUnitType.Absolute) },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    }
                };
                // Each view goes in column 0 of its own row, in the order of the row definitions
                // above.
                grid.Children.Add(header, 0, 0);
                grid.Children.Add(separator, 0, 1);
                grid.Children.Add(summary, 0, 2);

                // The separator-coloured outer frame, padded by 1, draws the card's border.
                return new ViewCell
                {
                    View = new Frame
                    {
                        Margin = new Thickness(15, 0, 15, 15),
                        BackgroundColor = (Color)root.FindStaticResource("ColorSeperator"),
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
                            Content = grid
                        }
                    }
                };
            }
        }
    }
}
