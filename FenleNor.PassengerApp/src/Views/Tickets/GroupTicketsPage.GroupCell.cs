/*
 * Builds, in code, the list-cell template for a group list. Each cell shows the group's logo,
 * name, description and a coloured status badge, plus three action rows whose visibility comes
 * from triggers on the item's Status and JoinOptions. Item values (Image, Name, Description,
 * Status, Id, JoinOptions) bind to the cell's binding context, the list item. Commands and the
 * entered code bind through the page's own BindingContext, using source: this. All converters and
 * colours are fetched through FindStaticResource when a cell is built, so a missing key throws
 * there rather than failing silently.
 */
using System;
using System.Collections.Generic;

using Dralenix.App.Behaviors;
using Dralenix.App.Resources;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.Views.Tickets
{
    public partial class GroupTicketsPage : ContentPage
    {
        #region Fields
        #endregion

        #region Properties
        #endregion

        #region Methods

        /// <summary>
        /// Returns a fresh view tree on every call, so no control is shared between cells; only the
        /// page-level Code property is shared, through the code entry binding.
        /// </summary>
        private ViewCell CreateGroupCell()
        {
            var logo = new Image
            {
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 60,
                HeightRequest = 60,
                Aspect = Aspect.AspectFit
            };
            // The converter is looked up once per cell at build time; the Image path itself
            // resolves against the list item.
            logo.SetBinding(Image.SourceProperty, new Binding("Image", converter: (IValueConverter)FindStaticResource("EnsureHttpConverter")));
            Grid.SetColumn(logo, 0);

            var nameLabel = new Label { StyleClass = new List<string> { "ListTitle" } };
            nameLabel.SetBinding(Label.TextProperty, "Name");

            var descriptionLabel = new Label { StyleClass = new List<string> { "ListText" } };
            descriptionLabel.SetBinding(Label.TextProperty, "Description");

            var statusLabel = new Label { StyleClass = new List<string> { "TicketStatus" } };
            statusLabel.SetBinding(Label.TextProperty, "Status");
            // The label first shows the raw Status string; each trigger replaces it with a
            // localised text only while Status equals that exact value. For example, Status
            // "Requested" shows GroupStatusRequested, while an unlisted value such as "Pending"
            // stays as raw text.
            statusLabel.Triggers.Add(CreateStatusTrigger(typeof(Label), "NotInGroup", Label.TextProperty, AppResources.GroupStatusNotInGroup));
            statusLabel.Triggers.Add(CreateStatusTrigger(typeof(Label), "Requested", Label.TextProperty, AppResources.GroupStatusRequested));
            statusLabel.Triggers.Add(CreateStatusTrigger(typeof(Label), "Confirmed", Label.TextProperty, AppResources.GroupStatusConfirmed));
            statusLabel.Triggers.Add(CreateStatusTrigger(typeof(Label), "Refused", Label.TextProperty, AppResources.GroupStatusRefused));

            // Peru is the badge colour for any Status that matches none of the four triggers
            // below; a matching trigger overrides it while its condition holds.
            var statusFrame = new Frame
            {
                StyleClass = new List<string> { "TicketStatus" },
                BackgroundColor = Color.Peru,
                Content = statusLabel
            };
            // Colours are passed as untyped objects from the resource lookup; the setter applies
            // whatever the dictionary holds under that key.
            statusFrame.Triggers.Add(CreateStatusTrigger(typeof(Frame), "NotInGroup", VisualElement.BackgroundColorProperty, FindStaticResource("ColorInfo")));
            statusFrame.Triggers.Add(CreateStatusTrigger(typeof(Frame), "Requested", VisualElement.BackgroundColorProperty, FindStaticResource("ColorWarning")));
            statusFrame.Triggers.Add(CreateStatusTrigger(typeof(Frame), "Confirmed", VisualElement.BackgroundColorProperty, FindStaticResource("ColorSuccess")));
            statusFrame.Triggers.Add(CreateStatusTrigger(typeof(Frame), "Refused", VisualElement.BackgroundColorProperty, FindStaticResource("ColorDanger")));

            var details = new StackLayout
            {
                Spacing = 20,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new StackLayout
                    {
                        Spacing = 5,
                        Children = { nameLabel, descriptionLabel }
                    },
                    statusFrame
                }
            };
            // Column 1 is the star column, so the details stack takes all width left after the
            // auto-sized logo in column 0.
            Grid.SetColumn(details, 1);

            var header = new Grid
            {
                Margin = new Thickness(20),
                ColumnSpacing = 20,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            header.Children.Add(logo);
            header.Children.Add(details);

            // View tickets (confirmed members only)
            var sequameNoLabel = CreateActionLabel(AppResources.GroupSequameNo);
            // The icon string is the binding source itself, turned into an image by the converter
            // rather than used as a file path.
            var sequameNoIcon = CreateActionIcon("fas, angle-right");

            var viewTicketTap = new TapGestureRecognizer();
            // With source: this, the command path resolves on the page's BindingContext instead of
            // the list item. The parameter binding has no source, so it reads Id from the item,
            // giving the page command the id of the tapped group.
            viewTicketTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewTicket_Command", source: this));
            viewTicketTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Id");

            // The row starts hidden and becomes visible only while Status is "Confirmed"; if
            // Status changes away, the trigger reverts IsVisible to false.
            var viewTicketsTrigger = new DataTrigger(typeof(StackLayout))
            {
                Binding = new Binding("Status"),
                Value = "Confirmed"
            };
            viewTicketsTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });

            var viewTicketsLayout = new StackLayout
            {
                Padding = new Thickness(15),
                IsVisible = false,
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 10,
                        HorizontalOptions = LayoutOptions.Center,
                        Children = { sequameNoLabel, sequameNoIcon }
                    }
                }
            };
            viewTicketsLayout.Triggers.Add(viewTicketsTrigger);
            viewTicketsLayout.GestureRecognizers.Add(viewTicketTap);

            // Request access
            var requestAccessIcon = CreateActionIcon("fas, plus");
            var requestAccessLabel = CreateActionLabel(AppResources.GroupRequestAccess);

            var requestAccessTap = new TapGestureRecognizer();
            requestAccessTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.RequestAccess_Command", source: this));
            requestAccessTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "Id");

            var requestAccessLayout = new StackLayout
            {
                Padding = new Thickness(15),
                IsVisible = false,
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 10,
                        HorizontalOptions = LayoutOptions.Center,
                        Children = { requestAccessIcon, requestAccessLabel }
                    }
                }
            };
            // Visible only when both conditions hold: JoinOptions.Request is true and Status is
            // "NotInGroup".
            requestAccessLayout.Triggers.Add(CreateJoinOptionTrigger("JoinOptions.Request", "NotInGroup"));
            requestAccessLayout.GestureRecognizers.Add(requestAccessTap);

            // Access by code
            var codeRequired = new RequiredValidatorBehavior();

            var codeEntry = new Entry
            {
                StyleId = "Code",
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry)),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Placeholder = AppResources.GroupPlaceholderEntryCode,
                ReturnType = ReturnType.Next,
                StyleClass = new List<string> { "FormControl" },
                Margin = new Thickness(0)
            };
            // OneWayToSource pushes typed text into the page's Code property and never writes
            // back, so every cell's entry feeds the same Code value.
            codeEntry.SetBinding(Entry.TextProperty, new Binding("BindingContext.Code", BindingMode.OneWayToSource, source: this));
            // Pressing return runs the same command with the same Id parameter as the button, so
            // both paths submit identically.
            codeEntry.SetBinding(Entry.ReturnCommandProperty, new Binding("BindingContext.RequestAccessByCode_Command", source: this));
            codeEntry.SetBinding(Entry.ReturnCommandParameterProperty, "Id");
            codeEntry.Behaviors.Add(codeRequired);

            var codeButton = new Button
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            codeButton.SetBinding(Button.TextProperty, new Binding(".", converter: (IValueConverter)FindStaticResource("stringToUpperCaseStringConverter"), source: AppResources.GroupPlaceholderEntryCodeButton));
            codeButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.RequestAccessByCode_Command", source: this));
            codeButton.SetBinding(Button.CommandParameterProperty, "Id");
            // The button's enabled state follows the behaviour's IsValid, so the command cannot be
            // run from the button while the behaviour reports the entry invalid.
            codeButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsValid", source: codeRequired));

            var codeLayout = new StackLayout
            {
                Padding = new Thickness(15),
                IsVisible = false,
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 10,
                        Children = { codeEntry, codeButton }
                    }
                }
            };
            // Conditions inside one MultiTrigger are ANDed, while the two triggers act as an OR.
            // The code row shows when JoinOptions.Code is true and Status is "NotInGroup" or
            // "Requested".
            codeLayout.Triggers.Add(CreateJoinOptionTrigger("JoinOptions.Code", "NotInGroup"));
            codeLayout.Triggers.Add(CreateJoinOptionTrigger("JoinOptions.Code", "Requested"));

            var content = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    header,
                    new BoxView { HeightRequest = 1, BackgroundColor = (Color)FindStaticResource("ColorSeperator") },
                    viewTicketsLayout,
                    requestAccessLayout,
                    new BoxView { HeightRequest = 1, BackgroundColor = (Color)FindStaticResource("ColorSeperator") },
                    codeLayout
                }
            };

            // The outer frame is filled with the separator colour and has 1 unit of padding, so
            // that colour shows as a border around the inner frame. Its radius is 8 and the inner
            // radius is 7 (8 − 1), keeping the border's curve even.
            var outerFrame = new Frame
            {
                Margin = new Thickness(15, 15, 15, 0),
                BorderColor = Color.Transparent,
                HasShadow = false,
                CornerRadius = 8,
                Padding = new Thickness(1),
                BackgroundColor = (Color)FindStaticResource("ColorSeperator"),
                Content = new Frame
                {
                    HasShadow = false,
                    Padding = new Thickness(0),
                    CornerRadius = 7,
                    BorderColor = Color.Transparent,
                    Content = content
                }
            };

            return new ViewCell { View = outerFrame };
        }

        /// <summary>
        /// Produces the upper-cased caption used by the view-tickets and request-access rows; the
        /// text is the binding source and passes through the converter on the "." path.
        /// </summary>
        private Label CreateActionLabel(string text)
        {
            var label = new Label
            {
                StyleClass = new List<string> { "Primary", "Bold" },
                CharacterSpacing = 1,
                VerticalOptions = LayoutOptions.Center
            };
            label.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)FindStaticResource("stringToUpperCaseStringConverter"), source: text));
            return label;
        }

        /// <summary>
        /// Creates a 24×24 icon by passing the icon string to FontAwesomeConverter, with the
        /// primary colour resource as the converter parameter.
        /// </summary>
        private Image CreateActionIcon(string icon)
        {
            var image = new Image
            {
                WidthRequest = 24,
                HeightRequest = 24,
                VerticalOptions = LayoutOptions.Center
            };
            image.SetBinding(Image.SourceProperty, new Binding(".",
                converter: (IValueConverter)FindStaticResource("FontAwesomeConverter"),
                converterParameter: FindStaticResource("ColorPrimary"),
                source: icon));
            return image;
        }

        /// <summary>
        /// Static and generic over target type, property and value, so the same helper serves both
        /// the label text triggers and the frame colour triggers; each call yields one
        /// single-setter trigger bound to Status.
        /// </summary>
        private static DataTrigger CreateStatusTrigger(Type targetType, string status, BindableProperty property, object value)
        {
            var trigger = new DataTrigger(targetType)
            {
                Binding = new Binding("Status"),
                Value = status
            };
            trigger.Setters.Add(new Setter { Property = property, Value = value });
            return trigger;
        }

        private static MultiTrigger CreateJoinOptionTrigger(string joinOptionPath, string status)
        {
            var trigger = new MultiTrigger(typeof(StackLayout));
            // The fallback "False" applies when the path cannot be resolved, for example when an
            // item has no JoinOptions, so the condition fails and the row stays hidden.
            trigger.Conditions.Add(new BindingCondition { Binding = new Binding(joinOptionPath) { FallbackValue = "False" }, Value = "True" });
            trigger.Conditions.Add(new BindingCondition { Binding = new Binding("Status"), Value = status });
            // The setter only turns visibility on; when either condition stops holding, the row
            // returns to its IsVisible = false default.
            trigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            return trigger;
        }

        private object FindStaticResource(string key)
        {
            // The page's own dictionary is checked first, so a page-level key shadows an
            // application-level key with the same name.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            // Throwing here means a missing key fails while the cell is being built, instead of
            // producing a cell with a null converter or colour.
            throw new KeyNotFoundException($"Static resource '{key}' not found.");
        }
        #endregion

        #region EventHandler
        #endregion
    }
}
