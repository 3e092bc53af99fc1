/*
 * Chooses a list item's template: DepartureViewModel items get DepartureTemplate, and every other
 * item, including null, gets BusStopTemplate.
 */
using Dralenix.App.ViewModels.Travel;
using Xamarin.Forms;

namespace FenleNor.PassengerApp.Selectors
{
	public class BusStopDepartureDataTemplateSelector : DataTemplateSelector
	{
		public DataTemplate BusStopTemplate { get; set; }
		public DataTemplate DepartureTemplate { get; set; }
		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			if (item is DepartureViewModel)
				return DepartureTemplate;
			return BusStopTemplate;
		}
	}
}
