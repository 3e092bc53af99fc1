using GalroZo.GoogleServices.Entities;
using Xamarin.Forms;

namespace Dralenix.App.TemplateSelectors
{
    /// <summary>
    /// Picks the template of a journey planner step by its travel mode: walking, transit, or anything else.
    /// </summary>
    public class JourneyPlannerStepTemplateSelector : DataTemplateSelector
    {
        public DataTemplate WalkingTemplate { get; set; }

        public DataTemplate TransitTemplate { get; set; }

        public DataTemplate UnknownTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            switch ((item as Step)?.travel_mode?.ToUpperInvariant())
            {
                case "WALKING":
                    return WalkingTemplate;
                case "TRANSIT":
                    return TransitTemplate;
                default:
                    return UnknownTemplate;
            }
        }
    }
}
