// Stands in for Xamarin.Forms.Maps Pin, PinType and PinClickedEventArgs: a marker on a map.
using System;

namespace Xamarin.Forms.Maps
{
    public class Pin : Element
    {
        public static readonly BindableProperty TypeProperty = BindableProperty.Create(nameof(Type), typeof(PinType), typeof(Pin), PinType.Generic);

        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(Position), typeof(Pin), default(Position));

        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(string), typeof(Pin), default(string));

        public PinType Type
        {
            get => (PinType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        public Position Position
        {
            get => (Position)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public string Address { get; set; }

        public event EventHandler<PinClickedEventArgs> MarkerClicked;

        /// <summary>
        /// Called by the map (the device's screen) when the marker is tapped. Returns true when a
        /// handler asked to hide the info window.
        /// </summary>
        public bool SendMarkerClick()
        {
            var args = new PinClickedEventArgs();
            MarkerClicked?.Invoke(this, args);
            return args.HideInfoWindow;
        }
    }

    public enum PinType
    {
        Generic = 0,
        Place = 1,
    }

    public class PinClickedEventArgs : EventArgs
    {
        public bool HideInfoWindow { get; set; }
    }
}
