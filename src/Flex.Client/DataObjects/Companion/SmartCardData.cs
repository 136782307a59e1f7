/*
 * Smart card CUID value and CUID mask, each with accompanying table and field names.
 */
namespace Flex.Client.DataObjects.Companion
{
	public class SmartCardData
	{
		public string? CUIDValue { get; set; }
		public string? CUIDTable { get; set; }
		public string? CUIDField { get; set; }
		public string? CUIDMaskValue { get; set; }
		public string? CUIDMaskTable { get; set; }
		public string? CUIDMaskField { get; set; }
	}
}
