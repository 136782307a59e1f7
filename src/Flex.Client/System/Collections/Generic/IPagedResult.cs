namespace System.Collections.Generic;

/// <summary>
/// The page details of a paged API result.
/// </summary>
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
    List<TResult>? Data { get; set; }
}
