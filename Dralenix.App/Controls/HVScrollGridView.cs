/*
 * A ScrollView that wraps one StackLayout whose children come from Xamarin.Forms' bindable layout.
 * ItemsSource and ItemTemplate are forwarded to the inner stack when set, and ListOrientation
 * turns both the stack and the scroll direction.
 */
using System.Collections;
using Xamarin.Forms;

namespace Dralenix.App.Controls
{
    /// <summary>
    /// A scrolling row (or column, by <see cref="ListOrientation"/>) with one view per item of
    /// <see cref="ItemsSource"/>, made from <see cref="ItemTemplate"/> (Xamarin.Forms' bindable layout on
    /// the inner stack).
    /// </summary>
    public class HVScrollGridView : ScrollView
    {
        /// <summary>
        /// The inner stack rebuilds its children from the new list through BindableLayout, so
        /// changes to an observable list are followed.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(HVScrollGridView), null,
                propertyChanged: (b, o, n) => BindableLayout.SetItemsSource(((HVScrollGridView)b)._ItemsLayout, (IEnumerable)n));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(HVScrollGridView), null,
                propertyChanged: (b, o, n) => BindableLayout.SetItemTemplate(((HVScrollGridView)b)._ItemsLayout, (DataTemplate)n));

        /// <summary>
        /// Vertical by default; each change re-runs ApplyOrientation.
        /// </summary>
        public static readonly BindableProperty ListOrientationProperty =
            BindableProperty.Create(nameof(ListOrientation), typeof(StackOrientation), typeof(HVScrollGridView), StackOrientation.Vertical,
                propertyChanged: (b, o, n) => ((HVScrollGridView)b).ApplyOrientation());

        /// <summary>
        /// Created once in the constructor and never replaced, so the forwarding callbacks always
        /// find it.
        /// </summary>
        private readonly StackLayout _ItemsLayout;

        public HVScrollGridView()
        {
            // Items are laid out 5 units apart.
            _ItemsLayout = new StackLayout { Spacing = 5 };
            Content = _ItemsLayout;
            // Setting a default never raises propertyChanged, so the starting orientation is
            // applied here.
            ApplyOrientation();
        }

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

        public StackOrientation ListOrientation
        {
            get => (StackOrientation)GetValue(ListOrientationProperty);
            set => SetValue(ListOrientationProperty, value);
        }

        private void ApplyOrientation()
        {
            _ItemsLayout.Orientation = ListOrientation;
            // The scroll direction follows the stack: Horizontal scrolls sideways, Vertical
            // scrolls up and down.
            Orientation = ListOrientation == StackOrientation.Horizontal ? ScrollOrientation.Horizontal : ScrollOrientation.Vertical;
        }
    }
}
