/*
 * Adds a typed Data sequence to the paging result, written to JSON as "data" even when null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace System.Collections.Generic
{
    public class PagedResults<TResult> : PagedResults, IPagedResult<TResult>
    {
        [JsonProperty("data", Order = 2, NullValueHandling = NullValueHandling.Include)]
        public IEnumerable<TResult> Data { get; set; }
    }
}
