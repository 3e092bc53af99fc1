using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Dralenix.App.Controls
{
    /// <summary>
    /// A scrolling row (or column, by <see cref="ListOrientation"/>) with one view per item of
    /// <see cref="ItemsSource"/>, made from <see cref="ItemTemplate"/>.
    /// </summary>
    public class HVScrollGridView : ScrollView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(HVScrollGridView), null, propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(HVScrollGridView), null, propertyChanged: OnLayoutChanged);

        public static readonly BindableProperty ListOrientationProperty =
            BindableProperty.Create(nameof(ListOrientation), typeof(StackOrientation), typeof(HVScrollGridView), StackOrientation.Vertical, propertyChanged: OnLayoutChanged);

        private readonly StackLayout _ItemsLayout;

        public HVScrollGridView()
        {
            _ItemsLayout = new StackLayout { Spacing = 5 };
            Content = _ItemsLayout;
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

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (HVScrollGridView)bindable;
            if (oldValue is INotifyCollectionChanged oldList)
            {
                oldList.CollectionChanged -= view.ItemsSource_CollectionChanged;
            }
            if (newValue is INotifyCollectionChanged newList)
            {
                newList.CollectionChanged += view.ItemsSource_CollectionChanged;
            }
            view.Populate();
        }

        private static void OnLayoutChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (HVScrollGridView)bindable;
            view.ApplyOrientation();
            view.Populate();
        }

        private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(Populate);
        }

        private void ApplyOrientation()
        {
            _ItemsLayout.Orientation = ListOrientation;
            Orientation = ListOrientation == StackOrientation.Horizontal ? ScrollOrientation.Horizontal : ScrollOrientation.Vertical;
        }

        private void Populate()
        {
            _ItemsLayout.Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
            {
                return;
            }

            foreach (var item in ItemsSource)
            {
                _ItemsLayout.Children.Add(ItemViewFactory.Create(item, ItemTemplate, null, this));
            }
        }
    }
}
