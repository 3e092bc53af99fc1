using System;
using System.Collections.Generic;
using System.Net.Http;
using Dralenix.App.Services.Models.Api.Response;
using Newtonsoft.Json;

namespace Dralenix.App.Services.Models.Api
{
    /// <summary>
    /// The v1 wrapper: Success, the server's Messages and the Result.
    /// </summary>
    public class ResultWithResponseModel<T>
    {
        public bool Success { get; set; }
        public List<string> Messages { get; set; } = new List<string>();
        public T Result { get; set; }
        /// <summary>
        /// The request that got this answer; not saved with the result.
        /// </summary>
        [JsonIgnore]
        public HttpRequestMessage Request { get; set; }
    }

    /// <summary>
    /// The rider's tickets; Cached is when the list was fetched.
    /// </summary>
    public class MyTicketModel
    {
        public List<DetailModel> Tickets { get; set; } = new List<DetailModel>();
        public DateTime? Cached { get; set; }
    }
}
