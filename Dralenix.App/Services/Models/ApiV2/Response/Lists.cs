using System.Collections.Generic;

namespace Dralenix.App.Services.Models.ApiV2.Response
{
    /// <summary>
    /// The v2 list shape: the rows are in Objects.
    /// </summary>
    public class ListResponse<T>
    {
        public List<T> Objects { get; set; } = new List<T>();
    }
}
