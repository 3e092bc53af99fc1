// Stands in for Xamarin.Forms.Markup (part of Xamarin.Forms 4, removed in 5): the fluent helpers for
// building views in C#.
namespace Xamarin.Forms.Markup
{
    public static class BindableObjectExtensions
    {
        /// <summary>
        /// Binds targetProperty to path and returns the bindable, so calls can be chained.
        /// </summary>
        public static TBindable Bind<TBindable>(this TBindable bindable, BindableProperty targetProperty, string path = ".", BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null) where TBindable : BindableObject
        {
            bindable.SetBinding(targetProperty, new Binding(path, mode, converter, converterParameter, stringFormat, source));
            return bindable;
        }
    }

    public static class ViewInGridExtensions
    {
        /// <summary>
        /// Places the view in grid row row.
        /// </summary>
        public static TView Row<TView>(this TView view, int row) where TView : View
        {
            Grid.SetRow(view, row);
            return view;
        }
    }
}
