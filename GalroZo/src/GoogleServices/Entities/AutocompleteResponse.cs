using System.Collections.Generic;

namespace GalroZo.GoogleServices.Entities
{
    /// <summary>
    /// The reply of the Places Autocomplete service. The caller chooses the prediction type, so the
    /// app can keep its own.
    /// </summary>
    public class AutocompleteResponse<TPrediction>
    {
        /// <summary>
        /// "OK", "ZERO_RESULTS", or an error status.
        /// </summary>
        public string status { get; set; }

        public List<TPrediction> predictions { get; set; } = new List<TPrediction>();
    }
}
