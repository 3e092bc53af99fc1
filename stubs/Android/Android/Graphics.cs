// Stands in for Mono.Android's Android.Graphics: Color (an ARGB value) and Drawables.Drawable.
using System;
using System.Globalization;

namespace Android.Graphics
{
    /// <summary>
    /// An ARGB colour as Android packs it into an int.
    /// </summary>
    public struct Color
    {
        readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public static Color Transparent => new Color(0);

        /// <summary>
        /// Parses "#RRGGBB" or "#AARRGGBB"; anything else throws, as on Android.
        /// </summary>
        public static Color ParseColor(string colorString)
        {
            if (colorString == null || !colorString.StartsWith("#") || (colorString.Length != 7 && colorString.Length != 9))
                throw new ArgumentException("Unknown color");
            var value = uint.Parse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (colorString.Length == 7)
                value |= 0xFF000000;
            return new Color(unchecked((int)value));
        }

        public static implicit operator int(Color color) => color.argb;
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }
}
