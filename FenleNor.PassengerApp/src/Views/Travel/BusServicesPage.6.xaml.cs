/*
 * Shows bus journeys and opens a booking page for the one a user taps. The constructor takes its
 * view model from the page's own resources. Each row built by CreateJourneyTemplate carries a tap
 * handler whose sender holds that row's Journey, and JourneyClicked passes it to the navigator.
 * The row's icon and colours are looked up through FindResource, which tries the page's dictionary
 * before the application's.
 */
using FenleNor.PassengerApp.Navigation;
using FenleNor.PassengerApp.Services;
using FenleNor.PassengerApp.Views.Travel.Reservation;
using FenleNor.PassengerApp.Views.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Travel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusServicesPage : ContentPage
    {
        public ICommand RefreshCommand { get; }

        public BusServicesPage()
        {
            InitializeComponent();

            // The as cast gives null rather than throwing when the ViewModel resource is of
            // another type.
            BindingContext = Resources["ViewModel"] as BusServicesViewModel;
        }

        async void JourneyClicked(object sender, EventArgs e)
        {
            // A sender that is not an Element, or one whose context is not a Journey, yields null
            // and the tap is ignored.
            var journey = ((sender as Element)?.BindingContext as Journey);
            if (journey != null)
            {
                await Navigator.GoTo<BookJourneyPage>(journey);
            }
        }

        object FindResource(string key)
        {
            // A page resource wins over an application resource with the same key, and a null
            // Application.Current gives null.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            return Application.Current?.Resources[key];
        }

        DataTemplate CreateJourneyTemplate()
        {
            return new DataTemplate(() =>
            {
                var tapGesture = new TapGestureRecognizer();
                tapGesture.Tapped += JourneyClicked;
                // Binding the recognizer's context to the row item makes that item the sender's
                // BindingContext in JourneyClicked.
                tapGesture.SetBinding(BindableObject.BindingContextProperty, new Binding("."));

                var localityLabel = new Label
                {
                    LineHeight = 1.3,
                    StyleClass = new List<string> { "Muted", "Small" }
                };
                localityLabel.SetBinding(Label.TextProperty, new Binding("LocalityOrNames"));

                var localityStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                localityStack.Children.Add(localityLabel);

                var arrowImage = new Image
                {
                    WidthRequest = 24,
                    HeightRequest = 24,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center
                };
                // The source is the fixed string "fas, angle-right", and the path "." passes it
                // unchanged, so the converter receives that icon name with the ColorGrey resource
                // as its parameter.
                arrowImage.SetBinding(Image.SourceProperty, new Binding(
                    ".",
                    converter: FindResource("FontAwesomeConverter") as IValueConverter,
                    converterParameter: FindResource("ColorGrey"),
                    source: "fas, angle-right"));

                var rowStack = new StackLayout
                {
                    Padding = new Thickness(15, 12),
                    Orientation = StackOrientation.Horizontal
                };
                rowStack.GestureRecognizers.Add(tapGesture);
                rowStack.Children.Add(localityStack);
                rowStack.Children.Add(arrowImage);

                var separator = new BoxView
                {
                    HeightRequest = 1
                };
                // The colour is set only when the resource is a Color; otherwise the separator
                // keeps its default background.
                if (FindResource("ColorSeperator") is Color separatorColor)
                    separator.BackgroundColor = separatorColor;

                // Zero spacing keeps the one-unit separator directly under the row.
                var container = new StackLayout
                {
                    Spacing = 0
                };
                container.Children.Add(rowStack);
                container.Children.Add(separator);

                return container;
            });
        }
    }
}
