using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace Dralenix.App.Converters
{
    /// <summary>
    /// Turns a Font Awesome icon name such as "fas, ticket-alt" (also "fas ticket-alt" or "fas, TicketAlt")
    /// into a FontImageSource. The parameter is the colour: a Color or a colour string ("White", "#0F9AFB").
    /// The glyph text comes from the application resource "fa-&lt;name&gt;" (RD_Icons.xaml).
    /// </summary>
    public class FontAwesomeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            var parts = text.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var style = parts.Length > 1 ? parts[0].Trim().ToLowerInvariant() : "fas";
            var name = ToIconName(parts.Length > 1 ? parts[1] : parts[0]);

            return new FontImageSource
            {
                Glyph = GetGlyph(name),
                FontFamily = GetFontFamily(style),
                Color = GetColor(parameter),
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// "TicketAlt" becomes "ticket-alt"; names already in that form are kept.
        /// </summary>
        private static string ToIconName(string name)
        {
            var result = new StringBuilder();
            foreach (var c in name.Trim())
            {
                if (char.IsUpper(c))
                {
                    if (result.Length > 0 && result[result.Length - 1] != '-')
                    {
                        result.Append('-');
                    }
                    result.Append(char.ToLowerInvariant(c));
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }

        private static string GetGlyph(string name)
        {
            var resources = Application.Current?.Resources;
            if (resources != null && resources.TryGetValue("fa-" + name, out var glyph) && glyph is string glyphText)
            {
                return glyphText;
            }
            // An icon missing from RD_Icons keeps its name as the text.
            return name;
        }

        private static string GetFontFamily(string style)
        {
            switch (style)
            {
                case "far":
                    return "FontAwesomeRegular";
                case "fab":
                    return "FontAwesomeBrands";
                default:
                    return "FontAwesomeSolid";
            }
        }

        private static Color GetColor(object parameter)
        {
            if (parameter is Color color)
            {
                return color;
            }
            if (parameter is string colorText && !string.IsNullOrWhiteSpace(colorText))
            {
                return (Color)new ColorTypeConverter().ConvertFromInvariantString(colorText.Trim());
            }
            return Color.Black;
        }
    }
}
