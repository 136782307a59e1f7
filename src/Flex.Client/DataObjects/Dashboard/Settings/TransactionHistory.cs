/*
 * Transaction history widget settings: optional filter and ordering text, and five entries by
 * default.
 */
namespace Flex.Client.DataObjects.Dashboard.Settings;

public class TransactionHistory
{
	public string? Filter { get; set; }
	public string? OrderBy { get; set; }
	public int Count { get; set; } = 5;
}
