/*
 * Decoded prox card values for number, facility code and raw binary, each paired with table and
 * field names. The ulong number holds unsigned values beyond int range.
 */
namespace Flex.Client.DataObjects.Companion;

public class ProxCardData
{
	public ulong NumberValue { get; set; }
	public string? NumberTable { get; set; }
	public string? NumberField { get; set; }
	public int FacilityCodeValue { get; set; }
	public string? FacilityCodeTable { get; set; }
	public string? FacilityCodeField { get; set; }
	public string? BinaryValue { get; set; }
	public string? BinaryTable { get; set; }
	public string? BinaryField { get; set; }
}
