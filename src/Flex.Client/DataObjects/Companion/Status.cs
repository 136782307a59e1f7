/*
 * Companion status report: version, validity, authority and availability.
 */
namespace Flex.Client.DataObjects.Companion;

public class Status
{
	public string? Version { get; set; }
	public bool IsValid { get; set; }
	public string? Authority { get; set; }
	public bool Available { get; set; }
}
