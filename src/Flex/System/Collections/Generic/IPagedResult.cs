/*
 * Defines the paging contract that search results are returned through, and a JSend success
 * envelope that holds only the page details. IPagedResult<TResult> adds the page's records to
 * those details.
 */
using Flex.Common.JSend.Responses;
using Newtonsoft.Json;

namespace System.Collections.Generic
{
    public interface IPagedResult
    {
        int PageNumber { get; set; }
        int PageSize { get; set; }
        int TotalNumberOfPages { get; set; }
        int TotalNumberOfRecords { get; set; }
        string NextPageUrl { get; set; }
        string PreviousPageUrl { get; set; }
    }

    public interface IPagedResult<TResult> : IPagedResult
    {
        IEnumerable<TResult> Data { get; set; }
    }

    /// <summary>
    /// The paging envelope: a JSend success body with the page details beside the data.
    /// </summary>
    public class PagedResults : IPagedResult, IJSendResponse
    {
        /// <summary>
        /// Order 1 writes the fixed "success" status first in the serialized JSON, ahead of the
        /// page details.
        /// </summary>
        [JsonProperty("status", Order = 1)]
        public string Status => "success";

        public int PageNumber { get; set; }
        public int PageSize { get; set; }
        public int TotalNumberOfPages { get; set; }
        public int TotalNumberOfRecords { get; set; }
        public string NextPageUrl { get; set; }
        public string PreviousPageUrl { get; set; }
    }
}
