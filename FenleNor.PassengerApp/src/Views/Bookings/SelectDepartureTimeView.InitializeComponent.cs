/*
 * Builds the departure-time page in code: registers named elements, adds two item templates and a
 * selector to page resources, and binds a hidden date picker, status panels, list and buttons to
 * the binding context.
 */
using System.Collections.Generic;

using Dralenix.App.Behaviors;
using Dralenix.App.Resources;
using FenleNor.PassengerApp.TemplateSelectors;
using FenleNor.PassengerApp.Views.Components;
using FenleNor.PassengerApp.Views.Templates;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Bookings
{
    public partial class SelectDepartureTimeView : ContentPage
    {
        private void InitializeComponent()
        {
            var grid = new Grid();
            var mainLayout = new StackLayout();
            var datePicker = new DatePicker();
            var loadingTemplate = new LoadingTemplate();
            var ensureProfileComponent = new EnsureProfileComponent();
            var modal = new ModalComponent();

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("CurrentPage", this);
            if (StyleId == null)
            {
                StyleId = "CurrentPage";
            }
            nameScope.RegisterName("PickerMe", datePicker);
            if (datePicker.StyleId == null)
            {
                datePicker.StyleId = "PickerMe";
            }
            nameScope.RegisterName("EnsureProfileComponent", ensureProfileComponent);
            if (ensureProfileComponent.StyleId == null)
            {
                ensureProfileComponent.StyleId = "EnsureProfileComponent";
            }
            nameScope.RegisterName("Modal", modal);
            if (modal.StyleId == null)
            {
                modal.StyleId = "Modal";
            }

            CurrentPage = this;
            PickerMe = datePicker;
            EnsureProfileComponent = ensureProfileComponent;
            Modal = modal;

            // Resources
            var resources = new ResourceDictionary();
            Resources = resources;

            var defaultTemplate = new DataTemplate();
            var defaultTemplateLoader = new DefaultTemplateLoader
            {
                parentValues = new object[] { defaultTemplate, resources, this },
                root = this
            };
            ((IDataTemplate)defaultTemplate).LoadTemplate = defaultTemplateLoader.LoadDataTemplate;
            resources.Add("DefaultTemplate", defaultTemplate);

            var fullyBookedTemplate = new DataTemplate();
            var fullyBookedTemplateLoader = new FullyBookedTemplateLoader
            {
                parentValues = new object[] { fullyBookedTemplate, resources, this },
                root = this
            };
            ((IDataTemplate)fullyBookedTemplate).LoadTemplate = fullyBookedTemplateLoader.LoadDataTemplate;
            resources.Add("FullyBookedTemplate", fullyBookedTemplate);

            var templateSelector = new BookingDepartureTimeTemplateSelector
            {
                FullyBookedTemplate = fullyBookedTemplate,
                DefaultTemplate = defaultTemplate
            };
            resources.Add("BookingDepartureTimeTemplateSelector", templateSelector);

            // Page
            SetBinding(Page.TitleProperty, new Binding("Title"));

            var toolbarItem = new ToolbarItem();
            toolbarItem.SetValue(MenuItem.TextProperty, AppResources.Change);
            toolbarItem.SetBinding(MenuItem.IconImageSourceProperty,
                new Binding(".", converter: (IValueConverter)FindStaticResource("FontAwesomeConverter"), converterParameter: "White", source: "fa, calendar-alt"));
            toolbarItem.Clicked += ToolbarItem_Clicked;
            ToolbarItems.Add(toolbarItem);

            if (Device.RuntimePlatform == Device.iOS)
            {
                SetValue(Page.IconProperty, (FileImageSource)"ic_calendar_24_primary");
            }

            // Main layout
            mainLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            mainLayout.Spacing = 0d;

            datePicker.IsVisible = false;
            datePicker.SetBinding(DatePicker.MinimumDateProperty, new Binding("MinimumDate"));
            datePicker.SetBinding(DatePicker.MaximumDateProperty, new Binding("MaximumDate"));
            datePicker.SetBinding(DatePicker.DateProperty, new Binding("Date"));
            datePicker.TextColor = Color.White;
            datePicker.FontSize = 20d;
            mainLayout.Children.Add(datePicker);

            // Return journey indicator
            var returnJourneyLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(15d)
            };
            returnJourneyLayout.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("OutboundBooking", converter: (IValueConverter)FindStaticResource("NullToBoolConverter")));

            var returnJourneyImage = new Image
            {
                WidthRequest = 24d,
                HeightRequest = 24d
            };
            returnJourneyImage.SetBinding(Image.SourceProperty,
                new Binding(".", converter: (IValueConverter)FindStaticResource("FontAwesomeConverter"), converterParameter: FindStaticResource("ColorPrimary"), source: "fas, exchange-alt"));
            returnJourneyLayout.Children.Add(returnJourneyImage);

            var returnJourneyLabel = new Label
            {
                StyleClass = new List<string> { "FormLabel" },
                Margin = new Thickness(0d),
                VerticalTextAlignment = TextAlignment.Center
            };
            returnJourneyLabel.SetBinding(Label.TextProperty, new Binding(".", source: AppResources.ReturnJourney));
            returnJourneyLayout.Children.Add(returnJourneyLabel);
            mainLayout.Children.Add(returnJourneyLayout);

            var separator = new BoxView
            {
                HeightRequest = 1d,
                BackgroundColor = (Color)FindStaticResource("ColorSeperator")
            };
            mainLayout.Children.Add(separator);

            // No departures
            var noDeparturesLayout = new StackLayout
            {
                Margin = new Thickness(15d, 30d),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            noDeparturesLayout.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Items", converter: (IValueConverter)FindStaticResource("EmptyListToBoolConverter")));

            var noDeparturesLabel = new Label
            {
                Text = AppResources.NoDeparturesWarning,
                VerticalOptions = LayoutOptions.Start,
                StyleClass = new List<string> { "Center" }
            };
            noDeparturesLayout.Children.Add(noDeparturesLabel);

            var goBackButton = new Button
            {
                WidthRequest = 250d,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(20d)
            };
            goBackButton.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("ShowRequestNowButton", converter: (IValueConverter)FindStaticResource("BoolInverseConverter")));
            goBackButton.SetBinding(Button.CommandProperty, new Binding("ReturnToStartCommand"));
            goBackButton.SetBinding(Button.TextProperty,
                new Binding(".", converter: (IValueConverter)FindStaticResource("stringToUpperCaseStringConverter"), source: AppResources.GoBack));
            noDeparturesLayout.Children.Add(goBackButton);
            mainLayout.Children.Add(noDeparturesLayout);

            // List header
            var headerLayout = new StackLayout
            {
                Spacing = 0d
            };
            headerLayout.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Items", converter: (IValueConverter)FindStaticResource("NotEmptyListToBoolConverter")));

            var headerRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(15d, 8d)
            };

            var headerImage = new Image
            {
                WidthRequest = 16d,
                HeightRequest = 16d
            };
            headerImage.SetBinding(Image.SourceProperty,
                new Binding(".", converter: (IValueConverter)FindStaticResource("FontAwesomeConverter"), converterParameter: FindStaticResource("ColorGrey"), source: "fas, stopwatch"));
            headerRow.Children.Add(headerImage);

            var headerLabel = new Label
            {
                Text = AppResources.SelectDepartureTime,
                StyleClass = new List<string> { "ListHeader" },
                Margin = new Thickness(5d, 10d)
            };
            headerRow.Children.Add(headerLabel);
            headerLayout.Children.Add(headerRow);
            mainLayout.Children.Add(headerLayout);

            // Departure times
            var listView = new ListView
            {
                SelectionMode = ListViewSelectionMode.None,
                BackgroundColor = Color.Transparent,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = templateSelector,
                HasUnevenRows = true
            };
            listView.SetBinding(ListView.ItemsSourceProperty, new Binding("Items"));
            listView.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsLoading", converter: (IValueConverter)FindStaticResource("BoolInverseConverter")));

            var itemTappedBehavior = new EventToCommandBehavior();
            itemTappedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "ItemTapped");
            itemTappedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("SelectTimeCommand"));
            itemTappedBehavior.EventArgsConverter = (IValueConverter)FindStaticResource("ItemTappedConverter");
            listView.Behaviors.Add(itemTappedBehavior);
            mainLayout.Children.Add(listView);

            // Request pickup
            var requestPickUpButton = new Button
            {
                WidthRequest = 250d,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(20d)
            };
            requestPickUpButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowRequestNowButton"));
            requestPickUpButton.SetBinding(Button.CommandProperty, new Binding("RequestNowCommand"));
            requestPickUpButton.SetBinding(Button.TextProperty,
                new Binding(".", converter: (IValueConverter)FindStaticResource("stringToUpperCaseStringConverter"), source: AppResources.RequestPickUp));
            mainLayout.Children.Add(requestPickUpButton);

            grid.Children.Add(mainLayout);
            grid.Children.Add(loadingTemplate);
            grid.Children.Add(ensureProfileComponent);
            grid.Children.Add(modal);

            Content = grid;
        }

        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // Keys missing from the page's own resources are read from the application's resources
            // instead.
            return Application.Current.Resources[key];
        }
    }
}
