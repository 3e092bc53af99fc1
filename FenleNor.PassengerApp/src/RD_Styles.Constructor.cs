/*
 * Registers three list-row data templates in this resource dictionary under string keys, after the
 * dictionary's own markup has been loaded.
 */
using FenleNor.PassengerApp.Services;
using FenleNor.PassengerApp.Views.Templates;
using Xamarin.Forms;

namespace FenleNor.PassengerApp
{
    public partial class RD_Styles : ResourceDictionary
    {
        public RD_Styles()
        {
            // Loads the markup-defined resources first, so the templates below are added to a
            // populated dictionary.
            InitializeComponent();
            // Each factory builds a new cell and view every time it is called, so rows do not
            // share view instances.
            DataTemplate depStopItemTemplate = new DataTemplate(() => {
                return new ViewCell { View = new DepartureCellTemplate() };
            });
            DataTemplate busMarkerItemTemplate = new DataTemplate(() => {
                return new ViewCell { View = new BusStopCellTemplate() };
            });
            DataTemplate destinationItemTemplate = new DataTemplate(() => {
                return new ViewCell { View = new DestinationItemTemplate() };
            });
            this.Add("DepartureCellTemplate", depStopItemTemplate);
            this.Add("BusStopCellTemplate", busMarkerItemTemplate);
            // Lookups must use this key, not the name of the view class it wraps.
            this.Add("DestinationCellTemplate", destinationItemTemplate);
        }
    }
}
