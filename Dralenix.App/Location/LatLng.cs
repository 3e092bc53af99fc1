namespace Dralenix.App.Location
{
    /// <summary>
    /// A coordinate sent with ticket requests (where the rider is).
    /// </summary>
    public class LatLng
    {
        public LatLng()
        {
        }

        public LatLng(double lat, double lng)
        {
            Lat = lat;
            Lng = lng;
        }

        public double Lat { get; set; }
        public double Lng { get; set; }
    }
}
