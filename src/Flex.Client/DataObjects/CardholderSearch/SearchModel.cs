/*
 * Carries a cardholder search request (criteria, paging, type and page links) with its paged
 * result. SearchType describes one selectable search field.
 */
namespace Flex.Client.DataObjects.CardholderSearch;

public class SearchModel
{
	public PagedResults<Cardholder> Result { get; set; } = new PagedResults<Cardholder>();
	public string? Criteria { get; set; }

	public int? Page { get; set; }

	public int? PageSize { get; set; }

	public string? SearchType { get; set; }

	public string? NextPageUrl { get; set; }

	public string? PreviousPageUrl { get; set; }
}

public class SearchType
{
	public string Name { get; set; } = null!;
	public string Token { get; set; } = null!;
	/// <summary>
	/// A new search type defaults to the Personnel category with string data.
	/// </summary>
	public string Category { get; set; } = "Personnel";
	public string? DataType { get; set; } = "string";
}
