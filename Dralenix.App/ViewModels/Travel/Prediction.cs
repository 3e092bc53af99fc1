using System.Threading.Tasks;
using GalroZo.GoogleServices;
using GalroZo.GoogleServices.Entities;

namespace Dralenix.App.ViewModels.Travel
{
    /// <summary>
    /// A place suggested for what the user typed in the journey planner.
    /// </summary>
    public class Prediction
    {
        public string place_id { get; set; }
        public string description { get; set; }
    }

    /// <summary>
    /// The place suggestions, as the planner pages ask for them.
    /// </summary>
    public static class PredictionExtensions
    {
        /// <summary>
        /// Place suggestions for the text; location ("lat,lng") or null.
        /// </summary>
        public static Task<AutocompleteResponse<Prediction>> Autocomplete(this GoogleApiService service, string input, string sessionToken, string location)
        {
            return service.Autocomplete<Prediction>(input, sessionToken, location);
        }
    }
}
