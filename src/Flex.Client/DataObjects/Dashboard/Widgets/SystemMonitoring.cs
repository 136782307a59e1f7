/*
 * System monitoring widget with process usage, memory figures and a list of service states, and a
 * GetHash that folds them into one Base64 string.
 */
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Flex.Client.DataObjects.Dashboard.Widgets;

public class SystemMonitoring : IDashboardWidget
{
	public string Name { get; set; } = null!;
	public string GetHash()
	{
		// This local helper only encodes the text as UTF-8 bytes; no hashing is done.
		byte[] GetHash(string value)
		{
			return Encoding.UTF8.GetBytes(value);
		}

		var builder = new StringBuilder();
		// The four figures go in first in fixed order, then each service's GenerateHash output in
		// enumeration order.
		builder.Append(ProcessUsage);
		builder.Append(FreeMemory);
		builder.Append(TotalMemory);
		builder.Append(UsedMemory);
		foreach (var alarm in Services)
		{
			builder.Append(alarm.GenerateHash());
		}

		// Base64 of the combined text, so any changed figure or service hash changes the result.
		return Convert.ToBase64String(GetHash(builder.ToString()));


	}
	public float ProcessUsage { get; set; }
	public double FreeMemory { get; set; }
	public double TotalMemory { get; set; }
	public double UsedMemory { get; set; }
	public IEnumerable<Service> Services { get; set; } = Array.Empty<Service>();
}

public class Service
{
	public string? Name { get; set; }
	public bool Installed { get; set; }
	/// <summary>
	/// StringEnumConverter writes and reads Status by enum name rather than number.
	/// </summary>
	[JsonConverter(typeof(StringEnumConverter))]
	public ServiceStatus? Status { get; set; }
}
