/*
 * Holds two journey pattern stop models as one pair, an Origin and a Destination.
 */
namespace FenleNor.PassengerApp
{
    using Dralenix.App.Services.Models.Api.Response.TelraVo;

    public class JourneyPickupDropoffJourney
    {
        public JourneyPatternModel Origin { get; set; }

        public JourneyPatternModel Destination { get; set; }
    }
}
