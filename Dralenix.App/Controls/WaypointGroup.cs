using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Dralenix.App.Services.Models.Api.Response.TelraVo;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Dralenix.App.Controls
{
    /// <summary>
    /// One line of a route on the map: its points in order and its colour ("#RRGGBB").
    /// </summary>
    public class WaypointGroup : List<Position>
    {
        public string Colour { get; set; }

        /// <summary>
        /// The route's waypoints as one line in the company's primary colour; points whose
        /// coordinates do not parse are left out.
        /// </summary>
        public static ObservableCollection<WaypointGroup> Convert(List<WaypointItemModel> waypoints)
        {
            var group = new WaypointGroup { Colour = RouteColour() };
            foreach (var waypoint in waypoints ?? new List<WaypointItemModel>())
            {
                if (double.TryParse(waypoint?.Latitude, NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                    && double.TryParse(waypoint?.Longitude, NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
                {
                    group.Add(new Position(latitude, longitude));
                }
            }

            return new ObservableCollection<WaypointGroup> { group };
        }

        private static string RouteColour()
        {
            var color = Color.FromHex("#005882");
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue("ColorPrimary", out var primary) && primary is Color primaryColor)
            {
                color = primaryColor;
            }
            return string.Format("#{0:X2}{1:X2}{2:X2}", (int)(color.R * 255), (int)(color.G * 255), (int)(color.B * 255));
        }
    }
}
