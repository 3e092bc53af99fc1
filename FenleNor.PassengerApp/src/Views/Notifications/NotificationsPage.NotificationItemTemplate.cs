/*
 * Builds, in code, the list cell for one notification: a right-aligned date label over a
 * horizontal row that holds a bus icon, a subject and message, and a fixed-width spacer. The date
 * binds to the item itself through a converter found by resource key. The subject and message bind
 * to the item's Content object instead. FindResource looks through the parentValues elements and
 * then through the application resources, so parentValues should be set before LoadDataTemplate
 * runs.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.Views.Notifications
{
	public partial class NotificationsPage : Xamarin.Forms.ContentPage
	{
		private sealed partial class NotificationItemTemplate
		{
			/// <summary>
			/// Elements searched in order for resources; may be null, in which case only
			/// application resources are used.
			/// </summary>
			internal object[] parentValues;

			internal object LoadDataTemplate()
			{
				ViewCell cell = new ViewCell();

				StackLayout container = new StackLayout
				{
					BackgroundColor = Color.White,
					Padding = new Thickness(15.0),
					Spacing = 0.0
				};

				// The negative bottom margin pulls the row below up by 10 units, so the date sits
				// in its top-right corner.
				Label dateLabel = new Label
				{
					Margin = new Thickness(0.0, 0.0, 0.0, -10.0),
					VerticalOptions = LayoutOptions.Start,
					HorizontalOptions = LayoutOptions.End,
					HorizontalTextAlignment = TextAlignment.End,
					StyleClass = new List<string> { "Small", "Muted", "NoWrap" }
				};
				// If the key is missing or the resource isn't an IValueConverter, the binding gets
				// no converter and shows Date unconverted.
				dateLabel.SetBinding(Label.TextProperty, new Binding("Date", converter: FindResource("HumanizeConverter") as IValueConverter));
				container.Children.Add(dateLabel);

				StackLayout row = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Spacing = 15.0
				};

				Image icon = new Image
				{
					Source = "ic_bus_48_colour",
					WidthRequest = 48.0,
					HeightRequest = 48.0,
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Start
				};
				row.Children.Add(icon);

				StackLayout content = new StackLayout
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.Center,
					Spacing = 2.0
				};
				// Re-roots the binding context, so Subject and Message are read from the item's
				// Content and not from the item.
				content.SetBinding(BindableObject.BindingContextProperty, "Content");

				Label subjectLabel = new Label
				{
					StyleClass = new List<string> { "ListTitle" }
				};
				subjectLabel.SetBinding(Label.TextProperty, "Subject");
				content.Children.Add(subjectLabel);

				Label messageLabel = new Label
				{
					StyleClass = new List<string> { "ListText" },
					MaxLines = 2,
					LineBreakMode = LineBreakMode.TailTruncation
				};
				messageLabel.SetBinding(Label.TextProperty, "Message");
				content.Children.Add(messageLabel);

				row.Children.Add(content);

				// Keeps 75 units free at the row's right end, beside the right-aligned date.
				BoxView spacer = new BoxView
				{
					BackgroundColor = Color.Transparent,
					WidthRequest = 75.0
				};
				row.Children.Add(spacer);

				container.Children.Add(row);

				cell.View = container;
				return cell;
			}

			/// <summary>
			/// Returns the first match in parentValues order, then the application's entry,
			/// otherwise null.
			/// </summary>
			private object FindResource(string key)
			{
				if (parentValues != null)
				{
					foreach (object parent in parentValues)
					{
						if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
						{
							return value;
						}
					}
				}
				if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out object appValue))
				{
					return appValue;
				}
				return null;
			}
		}

		private sealed partial class TemplateContext
		{
			internal object[] parentValues;

			internal NotificationsPage root;

			public TemplateContext()
			{
			}
		}
	}
}
