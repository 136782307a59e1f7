/*
 * Pairs a floor group's address and description with its unique key.
 */
namespace Flex.Hardware.ThyssenKrupp.DataObjects;

public class FloorGroup
{
    public string? Address { get; set; }

    public string? Description { get; set; }

    public Guid UniqueKey { get; set; }
}
