/*
 * Builds in code the list-cell template for service-update notifications. Each cell stacks a
 * humanized date, a row with an icon, title and description, and a horizontal strip of affected
 * services. The bindings resolve against two contexts: the date uses the list item itself, the
 * title and description use Details.ServiceUpdate through their parent layout, and the
 * affected-services strip uses the full path. The converter and the item template come from
 * FindStaticResource, which checks the page's resources before the application's.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using Dralenix.App.Controls;
using Dralenix.App.ViewModels.Notifications;
using FenleNor.PassengerApp.Views.Templates;

namespace FenleNor.PassengerApp.Views.Notifications
{
    public partial class NotificationsPage : ContentPage
    {

        DataTemplate CreateServiceUpdateTemplate()
        {
            // The factory runs once for each cell the list creates, so every cell gets its own
            // view tree. Its bindings resolve when the list assigns that cell's item as the
            // binding context.
            return new DataTemplate(() =>
            {
                // The negative bottom margin pulls the content row up by 10 units, so it sits
                // closer under the right-aligned date.
                var dateLabel = new Label
                {
                    Margin = new Thickness(0, 0, 0, -10),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.End,
                    HorizontalTextAlignment = TextAlignment.End,
                    StyleClass = new List<string> { "Small", "Muted", "NoWrap" }
                };
                // The converter is looked up while the cell is built. If the key isn't found, the
                // cast null means the binding has no converter.
                dateLabel.SetBinding(Label.TextProperty, new Binding("Date", converter: (IValueConverter)FindStaticResource("HumanizeConverter")));

                var icon = new Image
                {
                    Source = "ic_service_update_48_colour",
                    WidthRequest = 48,
                    HeightRequest = 48,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start
                };

                var titleLabel = new Label
                {
                    StyleClass = new List<string> { "ListTitle" }
                };
                titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));

                var descriptionLabel = new Label
                {
                    StyleClass = new List<string> { "ListText", "NoWrap" }
                };
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));

                var textLayout = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Spacing = 2
                };
                // Title and Description resolve against Details.ServiceUpdate. Date still resolves
                // against the list item itself.
                textLayout.SetBinding(BindableObject.BindingContextProperty, new Binding("Details.ServiceUpdate"));
                textLayout.Children.Add(titleLabel);
                textLayout.Children.Add(descriptionLabel);

                // This transparent box keeps 75 units free at the right end of the row, so the
                // text stack can't expand into that space.
                var spacer = new BoxView
                {
                    BackgroundColor = Color.Transparent,
                    WidthRequest = 75
                };

                var contentLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 15
                };
                contentLayout.Children.Add(icon);
                contentLayout.Children.Add(textLayout);
                contentLayout.Children.Add(spacer);

                var affectedServices = new HVScrollGridView
                {
                    ListOrientation = StackOrientation.Horizontal
                };
                // This strip sits outside textLayout, so it keeps the list item as its context and
                // needs the full path.
                affectedServices.SetBinding(HVScrollGridView.ItemsSourceProperty, new Binding("Details.ServiceUpdate.AffectedServices"));
                affectedServices.ItemTemplate = (DataTemplate)FindStaticResource("AffectedServicesTemplate");

                var rootLayout = new StackLayout
                {
                    BackgroundColor = Color.White,
                    Padding = new Thickness(15),
                    Spacing = 0
                };
                rootLayout.Children.Add(dateLabel);
                rootLayout.Children.Add(contentLayout);
                rootLayout.Children.Add(affectedServices);

                // Returning a ViewCell lets the template serve a ListView whose rows expect cells.
                return new ViewCell { View = rootLayout };
            });
        }

        /// <summary>
        /// Page-level keys take precedence over application-level ones. Null comes back only when
        /// neither dictionary has the key.
        /// </summary>
        object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
