using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FenleNor.PassengerApp.Views.Components
{
    public partial class VehicleStatusComponent : Grid
    {
        private sealed partial class pd
        {
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var container = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 3d
                };
                NameScope.SetNameScope(container, new NameScope());
                container.SetBinding(BindableObject.BindingContextProperty,
                    new Binding("Vehicle.Occupancy", source: FindReference("CurrentPage")));

                var icon = new Image
                {
                    WidthRequest = 16d,
                    HeightRequest = 16d
                };
                icon.Triggers.Add(IconTrigger("NotAvailable", false, "ColorGrey"));
                icon.Triggers.Add(IconTrigger("Low", true, "ColorSuccess"));
                icon.Triggers.Add(IconTrigger("Medium", true, "ColorWarning"));
                icon.Triggers.Add(IconTrigger("High", true, "ColorDanger"));
                container.Children.Add(icon);

                var label = new Label
                {
                    StyleClass = new List<string> { "Small" },
                    LineBreakMode = LineBreakMode.NoWrap,
                    VerticalTextAlignment = TextAlignment.Center
                };
                label.Triggers.Add(StatusTrigger(typeof(Label), "NotAvailable",
                    new Setter { Property = Label.TextProperty, Value = "Unavailable" },
                    new Setter { Property = VisualElement.IsVisibleProperty, Value = false }));
                label.Triggers.Add(LabelTrigger("Low", "Not busy", "ColorSuccess"));
                label.Triggers.Add(LabelTrigger("Medium", "Fairly busy", "ColorWarning"));
                label.Triggers.Add(LabelTrigger("High", "Busy", "ColorDanger"));
                container.Children.Add(label);

                return container;
            }

            private DataTrigger IconTrigger(string status, bool isVisible, string colorKey)
            {
                var source = new Binding(Binding.SelfPath,
                    converter: (IValueConverter)FindResource("FontAwesomeConverter"),
                    converterParameter: FindResource(colorKey),
                    source: "fas, chair");

                return StatusTrigger(typeof(Image), status,
                    new Setter { Property = VisualElement.IsVisibleProperty, Value = isVisible },
                    new Setter { Property = Image.SourceProperty, Value = source });
            }

            private DataTrigger LabelTrigger(string status, string text, string colorKey)
            {
                return StatusTrigger(typeof(Label), status,
                    new Setter { Property = Label.TextProperty, Value = text },
                    new Setter { Property = Label.TextColorProperty, Value = FindResource(colorKey) },
                    new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            }

            private static DataTrigger StatusTrigger(Type targetType, string status, params Setter[] setters)
            {
                var trigger = new DataTrigger(targetType)
                {
                    Binding = new Binding("Status"),
                    Value = status
                };
                foreach (var setter in setters)
                    trigger.Setters.Add(setter);
                return trigger;
            }

            private object FindReference(string name)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is BindableObject bindable && NameScope.GetNameScope(bindable) is INameScope scope)
                    {
                        var found = scope.FindByName(name);
                        if (found != null)
                            return found;
                    }
                }
                throw new KeyNotFoundException($"Can not find the object referenced by `{name}`");
            }

            private object FindResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var dictionaryValue))
                        return dictionaryValue;
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var elementValue))
                        return elementValue;
                }

                var application = Application.Current;
                if (application?.Resources != null && application.Resources.TryGetValue(key, out var appValue))
                    return appValue;

                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
