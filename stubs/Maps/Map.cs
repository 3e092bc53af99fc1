// Stands in for Xamarin.Forms.Maps Map and MapType: a map view holding pins and the region it shows.
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public class Map : View
    {
        public static readonly BindableProperty MapTypeProperty = BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);

        public static readonly BindableProperty TrafficEnabledProperty = BindableProperty.Create(nameof(TrafficEnabled), typeof(bool), typeof(Map), false);

        public static readonly BindableProperty IsShowingUserProperty = BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        public Map()
        {
            VerticalOptions = HorizontalOptions = LayoutOptions.FillAndExpand;
        }

        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public MapType MapType
        {
            get => (MapType)GetValue(MapTypeProperty);
            set => SetValue(MapTypeProperty, value);
        }

        public bool TrafficEnabled
        {
            get => (bool)GetValue(TrafficEnabledProperty);
            set => SetValue(TrafficEnabledProperty, value);
        }

        public bool IsShowingUser
        {
            get => (bool)GetValue(IsShowingUserProperty);
            set => SetValue(IsShowingUserProperty, value);
        }

        /// <summary>
        /// The region the map shows; null until the first MoveToRegion.
        /// </summary>
        public MapSpan VisibleRegion { get; private set; }

        /// <summary>
        /// Here VisibleRegion takes the span at once and null is accepted; in Xamarin.Forms the
        /// renderer sets VisibleRegion after the map moves, and null throws ArgumentNullException.
        /// </summary>
        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan;
            OnPropertyChanged(nameof(VisibleRegion));
        }
    }

    public enum MapType
    {
        Street = 0,
        Satellite = 1,
        Hybrid = 2,
    }
}
