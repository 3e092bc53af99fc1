/*
 * Supplies a list-item template that shows each item as a cell whose single auto-height grid row
 * holds its description in a styled label.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.Views.Travel
{
    public partial class JourneyPlanner : ContentPage
    {
        /// <summary>
        /// The factory runs for each cell created, so cells never share label or grid instances.
        /// </summary>
        public static readonly DataTemplate FilteredResultTemplate = new DataTemplate(() =>
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, "description");
            label.StyleClass = new List<string> { "NavbarText" };

            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(15, 7.5),
                VerticalOptions = LayoutOptions.Fill,
                RowSpacing = 0
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // With no row or column set, the label sits in row 0, column 0.
            grid.Children.Add(label);

            return new ViewCell { View = grid };
        });
    }
}
