/*
 * Transaction history widget holding its settings and the trace history entries it shows.
 */
using System.Text;
using Flex.Client.DataObjects.Dashboard.Settings;
using Flex.Client.DataObjects.InfoReady;
using TransactionHistorySettings = Flex.Client.DataObjects.Dashboard.Settings.TransactionHistory;

namespace Flex.Client.DataObjects.Dashboard.Widgets;

public class TransactionHistory : IDashboardWidget
{
	public string Name { get; set; } = null!;
	public string GetHash()
	{
		var builder = new StringBuilder();
		// Appends each trace entry's GenerateHash in order; an empty history gives "".
		foreach (var invite in TraceHistory)
		{
			builder.Append(invite.GenerateHash());
		}

		return builder.ToString();
	}
	public TransactionHistorySettings? Settings { get; set; }
	public IEnumerable<TraceHistory>? TraceHistory { get; set; }
}
