using Xamarin.Forms;

namespace Dralenix.App.Controls
{
    /// <summary>
    /// Makes the view for one item of a templated layout: picks the template (a selector wins over a plain
    /// template), unwraps a ViewCell and binds the view to the item.
    /// </summary>
    internal static class ItemViewFactory
    {
        internal static View Create(object item, DataTemplate template, DataTemplateSelector selector, BindableObject container)
        {
            var chosen = selector != null ? selector.SelectTemplate(item, container) : template;
            object content = chosen?.CreateContent();
            if (content is ViewCell cell)
            {
                content = cell.View;
            }

            var view = content as View ?? new Label { Text = item?.ToString() };
            view.BindingContext = item;
            return view;
        }
    }
}
