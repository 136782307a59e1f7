/*
 * Two optional badge side strings plus a scaled flag.
 */
namespace Flex.Client.DataObjects.Companion;

public class BadgeTemplate
{
	public bool Scaled { get; set; }
	public string? Side1 { get; set; }
	public string? Side2 { get; set; }
}
