namespace Dralenix.TelraVo.Models
{
    /// <summary>
    /// A stop the stop alert watches for.
    /// </summary>
    public class BusStopModel
    {
        public string Atcocode { get; set; }
        public string Name { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}

namespace Dralenix.TelraVo.Models.TransactionDetails
{
    /// <summary>
    /// How the rider usually pays.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum DefaultPaymentType
    {
        None,
        Card,
        SchoolCard
    }
}
