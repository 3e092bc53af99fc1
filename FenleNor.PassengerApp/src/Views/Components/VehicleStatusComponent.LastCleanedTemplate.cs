/*
 * Builds in code a horizontal row with a broom icon and a "Last cleaned" label, all bound through
 * the element named CurrentPage. LoadLastCleanedTemplate assembles the row, and FindStaticResource
 * supplies its converters and colour, checking this component's resources before the
 * application's.
 */
using System.Collections.Generic;

using Xamarin.Forms;

namespace FenleNor.PassengerApp.Views.Components
{
	public partial class VehicleStatusComponent : Grid
	{
		private object LoadLastCleanedTemplate()
		{
			var layout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Spacing = 3d
			};
			// Making the named page element the row's binding context lets the children's
			// "Vehicle..." paths resolve against it.
			layout.SetBinding(BindableObject.BindingContextProperty, new Binding(".", source: FindByName("CurrentPage")));

			var icon = new Image
			{
				WidthRequest = 16d,
				HeightRequest = 16d
			};
			// The binding source is the literal string "fas, broom", so the converter turns that
			// text into the image, with ColorPrimary as its parameter.
			icon.SetBinding(Image.SourceProperty, new Binding(".",
				converter: (IValueConverter)FindStaticResource("FontAwesomeConverter"),
				converterParameter: FindStaticResource("ColorPrimary"),
				source: "fas, broom"));
			layout.Children.Add(icon);

			var label = new Label
			{
				StyleClass = new List<string> { "Small" },
				LineBreakMode = LineBreakMode.TailTruncation,
				VerticalTextAlignment = TextAlignment.Center
			};
			label.SetBinding(Label.TextProperty, new Binding("Vehicle.LastCleanedHumanised", stringFormat: "Last cleaned {0}"));
			// Visibility follows the raw LastCleaned value through NullToBoolConverter, while the
			// text uses the humanised form.
			label.SetBinding(VisualElement.IsVisibleProperty, new Binding("Vehicle.LastCleaned",
				converter: (IValueConverter)FindStaticResource("NullToBoolConverter")));
			layout.Children.Add(label);

			return layout;
		}

		private object FindStaticResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			// Used when the component's own dictionary is null or lacks the key.
			return Application.Current.Resources[key];
		}
	}
}
