using System.Collections;
using Xamarin.Forms;

namespace Dralenix.App.Controls
{
    /// <summary>
    /// A FlexLayout that makes one child per item of <see cref="ItemsSource"/>, from
    /// <see cref="ItemTemplate"/> or <see cref="ItemTemplateSelector"/>, and follows changes of the list
    /// (Xamarin.Forms' bindable layout on this layout).
    /// </summary>
    public class ExtendedFlexLayout : FlexLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableLayout.ItemsSourceProperty;

        public static readonly BindableProperty ItemTemplateProperty = BindableLayout.ItemTemplateProperty;

        public static readonly BindableProperty ItemTemplateSelectorProperty = BindableLayout.ItemTemplateSelectorProperty;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public DataTemplateSelector ItemTemplateSelector
        {
            get => (DataTemplateSelector)GetValue(ItemTemplateSelectorProperty);
            set => SetValue(ItemTemplateSelectorProperty, value);
        }
    }
}
