/*
 * Defines response envelopes serialized with Newtonsoft.Json, where status defaults to "success"
 * and is ordered before data. The generic paged form declares its own list-typed Data instead of
 * deriving from SuccessResponse<T>. Both data properties write a null value to the output instead
 * of omitting it.
 */
using Newtonsoft.Json;

namespace System.Collections.Generic;

public class SuccessResponse
{
    [JsonProperty("status", Order = 1)]
    public string Status { get; set; } = "success";
}

public class SuccessResponse<T> : SuccessResponse
{
    public SuccessResponse(T data)
    {
        Data = data;
    }
    public SuccessResponse() { }

    [JsonProperty("data", Order = 2, NullValueHandling = NullValueHandling.Include)]
    public T? Data { get; set; }
}

public class PagedResults : SuccessResponse, IPagedResult
{
    public int PageNumber { get; set; }
    public int PageSize { get; set; }
    public int TotalNumberOfPages { get; set; }
    public int TotalNumberOfRecords { get; set; }
    public string NextPageUrl { get; set; }
    public string PreviousPageUrl { get; set; }
}

public class PagedResults<TResult> : PagedResults, IPagedResult<TResult>
{
    [JsonProperty("data", Order = 2, NullValueHandling = NullValueHandling.Include)]
    public List<TResult>? Data { get; set; }
}
