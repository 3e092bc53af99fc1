/*
 * Builds the vehicle status panel in code. A live-status frame shows the timing, cleanliness and
 * occupancy templates, a loading spinner and a tap-to-refresh overlay. A details frame lists the
 * vehicle's reference, features and size. Each piece's visibility binds to the inherited binding
 * context, mostly through a null-to-bool converter with a false fallback. Local templates are
 * registered before any lookup, so FindResource finds them ahead of application resources.
 */
using System.Collections.Generic;

using Dralenix.App.Resources;

using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FenleNor.PassengerApp.Views.Components
{
    public partial class VehicleStatusComponent : Grid
    {
        VehicleStatusComponent CurrentPage;

        private void InitializeComponent()
        {
            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            nameScope.RegisterName("CurrentPage", this);
            if (StyleId == null)
                StyleId = "CurrentPage";
            CurrentPage = this;

            Resources = new ResourceDictionary
            {
                { "TimingStatus", new ControlTemplate(CreateTimingStatusView) },
                { "Busyness", new ControlTemplate(() => new pd { parentValues = new object[] { this } }.LoadDataTemplate()) },
                { "LastCleaned", new ControlTemplate(LoadLastCleanedTemplate) }
            };

            var nullToBool = (IValueConverter)FindResource("NullToBoolConverter");
            var fontAwesome = (IValueConverter)FindResource("FontAwesomeConverter");
            var primary = FindResource("ColorPrimary");

            SetBinding(VisualElement.IsVisibleProperty, new Binding("Vehicle", converter: nullToBool) { FallbackValue = false });

            var root = new StackLayout { Spacing = 10 };

            // Live status
            var liveFrame = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 5,
                IsClippedToBounds = true,
                BackgroundColor = (Color)FindResource("ColorBackground")
            };
            liveFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasLiveInfo", converter: nullToBool));

            var noLiveInfoTrigger = new MultiTrigger(typeof(Frame));
            noLiveInfoTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("Vehicle.TimingStatus", converter: nullToBool) { FallbackValue = false }, Value = false });
            noLiveInfoTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("Vehicle.LastCleaned", converter: nullToBool) { FallbackValue = false }, Value = false });
            noLiveInfoTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("Vehicle.Occupancy", converter: nullToBool) { FallbackValue = false }, Value = false });
            noLiveInfoTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            liveFrame.Triggers.Add(noLiveInfoTrigger);

            var statusGrid = new Grid();
            var refreshGesture = new TapGestureRecognizer();
            refreshGesture.Tapped += RefreshTap;
            statusGrid.GestureRecognizers.Add(refreshGesture);

            var statusStack = new StackLayout { Margin = new Thickness(15), Spacing = 10 };
            statusStack.Children.Add(new Label { Text = AppResources.VehicleStatus, StyleClass = new List<string> { "Bold" } });

            var statusFlex = CreateFlexLayout();
            statusFlex.Resources = new ResourceDictionary
            {
                new Style(typeof(ContentView))
                {
                    Setters = { new Setter { Property = View.MarginProperty, Value = new Thickness(0, 5, 15, 5) } }
                }
            };
            statusFlex.Children.Add(CreateStatusView("TimingStatus", "Vehicle.TimingStatus", nullToBool));
            statusFlex.Children.Add(CreateStatusView("LastCleaned", "Vehicle.LastCleaned", nullToBool));
            statusFlex.Children.Add(CreateStatusView("Busyness", "Vehicle.Occupancy", nullToBool));
            statusStack.Children.Add(statusFlex);
            statusGrid.Children.Add(statusStack);

            var loadingIndicator = new ActivityIndicator
            {
                Color = (Color)FindResource("ColorTextMuted"),
                IsEnabled = true,
                IsRunning = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");
            statusGrid.Children.Add(loadingIndicator);

            var refreshGrid = new Grid
            {
                BackgroundColor = new Color(0.9490196108818054, 0.9490196108818054, 0.9490196108818054, 0.9019607901573181),
                Padding = new Thickness(10)
            };
            refreshGrid.SetBinding(VisualElement.IsVisibleProperty, "IsTimeToRefresh");
            var refreshStack = new StackLayout { VerticalOptions = LayoutOptions.Center };
            var refreshIcon = new Image { WidthRequest = 24, HeightRequest = 24, HorizontalOptions = LayoutOptions.Center };
            refreshIcon.SetBinding(Image.SourceProperty, new Binding(".", converter: fontAwesome, converterParameter: FindResource("ColorGrey"), source: "fas, sync-alt"));
            refreshStack.Children.Add(refreshIcon);
            refreshStack.Children.Add(new Label
            {
                Text = AppResources.TapToRefresh,
                StyleClass = new List<string> { "Center", "Small" },
                LineBreakMode = LineBreakMode.NoWrap,
                LineHeight = 1
            });
            refreshGrid.Children.Add(refreshStack);
            statusGrid.Children.Add(refreshGrid);

            liveFrame.Content = statusGrid;
            root.Children.Add(liveFrame);

            // Vehicle details
            var detailsFrame = new Frame
            {
                Padding = new Thickness(0),
                CornerRadius = 5,
                IsClippedToBounds = true,
                BackgroundColor = (Color)FindResource("ColorBackground")
            };

            var detailsStack = new StackLayout { Margin = new Thickness(15), Spacing = 10 };
            detailsStack.Children.Add(new Label { Text = AppResources.VehicleDetails, StyleClass = new List<string> { "Bold" } });

            var detailsFlex = CreateFlexLayout();
            detailsFlex.Resources = new ResourceDictionary
            {
                new Style(typeof(StackLayout))
                {
                    Setters =
                    {
                        new Setter { Property = StackLayout.SpacingProperty, Value = 5d },
                        new Setter { Property = StackLayout.OrientationProperty, Value = StackOrientation.Horizontal },
                        new Setter { Property = View.MarginProperty, Value = new Thickness(0, 5, 15, 5) }
                    }
                }
            };

            var refStack = new StackLayout();
            refStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("Vehicle.Ref", converter: nullToBool));
            refStack.Children.Add(CreateIcon("fas, bus", fontAwesome, primary));
            var refLabel = new Label
            {
                StyleClass = new List<string> { "ListText", "Small" },
                LineBreakMode = LineBreakMode.NoWrap,
                MinimumWidthRequest = 999
            };
            refLabel.SetBinding(Label.TextProperty, new Binding("Vehicle.Ref", stringFormat: "#{0}"));
            refStack.Children.Add(refLabel);
            detailsFlex.Children.Add(refStack);

            detailsFlex.Children.Add(CreateFeature("Vehicle.Features.HasWifi", "fas, wifi", AppResources.FreeWiFi, fontAwesome, primary));
            detailsFlex.Children.Add(CreateFeature("Vehicle.Features.HasUSBChargingPort", "fab, usb", AppResources.USBCharge, fontAwesome, primary));
            detailsFlex.Children.Add(CreateFeature("Vehicle.Accessibility.WheelchairRamp", "fas, wheelchair", AppResources.Accessible, fontAwesome, primary));
            detailsFlex.Children.Add(CreateFeature("Vehicle.Features.HasAudioAnnouncements", "fas, volume-up", AppResources.AudioVisualSystem, fontAwesome, primary));

            var sizeStack = new StackLayout();
            sizeStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("Vehicle.Size", converter: nullToBool) { FallbackValue = false });
            var sizeIcon = new Image { WidthRequest = 16, HeightRequest = 16 };
            sizeIcon.Triggers.Add(CreateSizeTrigger(typeof(Image), "SingleDecker", Image.SourceProperty,
                new Binding(".", converter: fontAwesome, converterParameter: primary, source: "fas, bus-alt")));
            sizeIcon.Triggers.Add(CreateSizeTrigger(typeof(Image), "DoubleDecker", Image.SourceProperty,
                new Binding(".", converter: fontAwesome, converterParameter: primary, source: "fas, bus-alt")));
            sizeStack.Children.Add(sizeIcon);
            var sizeLabel = new Label
            {
                StyleClass = new List<string> { "ListText", "Small" },
                LineBreakMode = LineBreakMode.NoWrap
            };
            sizeLabel.Triggers.Add(CreateSizeTrigger(typeof(Label), "SingleDecker", Label.TextProperty, "Single Decker"));
            sizeLabel.Triggers.Add(CreateSizeTrigger(typeof(Label), "DoubleDecker", Label.TextProperty, "Double Decker"));
            sizeStack.Children.Add(sizeLabel);
            detailsFlex.Children.Add(sizeStack);

            detailsStack.Children.Add(detailsFlex);
            detailsFrame.Content = detailsStack;
            root.Children.Add(detailsFrame);

            Children.Add(root);
        }

        /// <summary>
        /// Checks this grid's own Resources first, then indexes the application dictionary
        /// directly, so any other key must exist there.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        private static FlexLayout CreateFlexLayout() => new FlexLayout
        {
            Wrap = FlexWrap.Wrap,
            Direction = FlexDirection.Row,
            AlignItems = FlexAlignItems.Start,
            AlignContent = FlexAlignContent.Start
        };

        /// <summary>
        /// Hides the templated view when its path is null or unresolved, so an absent status takes
        /// no room in the flex row.
        /// </summary>
        private ContentView CreateStatusView(string templateKey, string path, IValueConverter nullToBool)
        {
            var view = new ContentView { ControlTemplate = (ControlTemplate)FindResource(templateKey) };
            view.SetBinding(VisualElement.IsVisibleProperty, new Binding(path, converter: nullToBool) { FallbackValue = false });
            return view;
        }

        private static Image CreateIcon(string icon, IValueConverter fontAwesome, object color)
        {
            var image = new Image { WidthRequest = 16, HeightRequest = 16 };
            image.SetBinding(Image.SourceProperty, new Binding(".", converter: fontAwesome, converterParameter: color, source: icon));
            return image;
        }

        /// <summary>
        /// Binds visibility straight to the feature flag, so the path must yield a bool, and an
        /// unresolved path hides the feature.
        /// </summary>
        private static StackLayout CreateFeature(string path, string icon, string text, IValueConverter fontAwesome, object color)
        {
            var feature = new StackLayout();
            feature.SetBinding(VisualElement.IsVisibleProperty, new Binding(path) { FallbackValue = false });
            feature.Children.Add(CreateIcon(icon, fontAwesome, color));
            feature.Children.Add(new Label
            {
                Text = text,
                StyleClass = new List<string> { "ListText", "Small" },
                LineBreakMode = LineBreakMode.NoWrap
            });
            return feature;
        }

        /// <summary>
        /// Applies the setter only while Vehicle.Size equals the given string; any other size
        /// leaves the property unset.
        /// </summary>
        private static DataTrigger CreateSizeTrigger(System.Type targetType, string size, BindableProperty property, object value)
        {
            var trigger = new DataTrigger(targetType) { Binding = new Binding("Vehicle.Size"), Value = size };
            trigger.Setters.Add(new Setter { Property = property, Value = value });
            return trigger;
        }
    }
}
