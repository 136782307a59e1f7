namespace Flex.Client.DataObjects.Responses
{
    /// <summary>
    /// A JSend reply that holds one page of a longer result, with where the other pages are.
    /// </summary>
    public class PagedJSendResponse : JSendResponse
    {
        public int PageNumber { get; set; }

        public int PageSize { get; set; }

        public int TotalNumberOfPages { get; set; }

        public int TotalNumberOfRecords { get; set; }

        public string NextPageUrl { get; set; }

        public string PreviousPageUrl { get; set; }
    }
}
