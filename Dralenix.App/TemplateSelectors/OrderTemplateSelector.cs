using Dralenix.App.ViewModels.Orders;
using Xamarin.Forms;

namespace Dralenix.App.TemplateSelectors
{
    /// <summary>
    /// Shows a completed order with <see cref="OrderTemplate"/> and one whose payment is still being
    /// processed with <see cref="PendingOrderTemplate"/>.
    /// </summary>
    public class OrderTemplateSelector : DataTemplateSelector
    {
        public DataTemplate OrderTemplate { get; set; }

        public DataTemplate PendingOrderTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return item is BaseAbsOrderItemViewModel order && !order.Complete ? PendingOrderTemplate : OrderTemplate;
        }
    }
}
