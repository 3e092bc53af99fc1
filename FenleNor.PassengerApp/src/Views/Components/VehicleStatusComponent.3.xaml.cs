/*
 * Registers a string bindable property on this Grid-based component so a vehicle reference can be
 * bound from XAML, with each value change routed to the static OnVehicleRefPropertyChanged
 * handler.
 */
using FenleNor.PassengerApp.ViewModels.RouteInformation;
using GalroZo.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace FenleNor.PassengerApp.Views.Components
{
    public partial class VehicleStatusComponent : Grid
    {
        /// <summary>
        /// Defaults to null and binds one-way, so values flow from the source into the component
        /// only; bindings locate the property by the "VehicleRef" name string.
        /// </summary>
        public static readonly BindableProperty VehicleRefProperty =
            BindableProperty.Create(propertyName: "VehicleRef",
                                    returnType: typeof(string),
                                    declaringType: typeof(VehicleStatusComponent),
                                    defaultValue: null,
                                    defaultBindingMode: BindingMode.OneWay,
                                    propertyChanged: OnVehicleRefPropertyChanged);
    }
}
