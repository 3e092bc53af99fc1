using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Dralenix.App.Controls
{
    /// <summary>
    /// A FlexLayout that makes one child per item of <see cref="ItemsSource"/>, from
    /// <see cref="ItemTemplate"/> or <see cref="ItemTemplateSelector"/>, and follows changes of the list.
    /// </summary>
    public class ExtendedFlexLayout : FlexLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ExtendedFlexLayout), null, propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ExtendedFlexLayout), null, propertyChanged: OnTemplateChanged);

        public static readonly BindableProperty ItemTemplateSelectorProperty =
            BindableProperty.Create(nameof(ItemTemplateSelector), typeof(DataTemplateSelector), typeof(ExtendedFlexLayout), null, propertyChanged: OnTemplateChanged);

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

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var layout = (ExtendedFlexLayout)bindable;
            if (oldValue is INotifyCollectionChanged oldList)
            {
                oldList.CollectionChanged -= layout.ItemsSource_CollectionChanged;
            }
            if (newValue is INotifyCollectionChanged newList)
            {
                newList.CollectionChanged += layout.ItemsSource_CollectionChanged;
            }
            layout.Populate();
        }

        private static void OnTemplateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ExtendedFlexLayout)bindable).Populate();
        }

        private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(Populate);
        }

        private void Populate()
        {
            Children.Clear();
            if (ItemsSource == null || (ItemTemplate == null && ItemTemplateSelector == null))
            {
                return;
            }

            foreach (var item in ItemsSource)
            {
                Children.Add(ItemViewFactory.Create(item, ItemTemplate, ItemTemplateSelector, this));
            }
        }
    }
}
