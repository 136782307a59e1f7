/*
 * Card format as handed to callers, with its card and facility value limits.
 */
namespace Flex.Hardware.Assa.DataObjects;

public class AssaCardFormat
{
    public int Id { get; set; }
    public string Description { get; set; } = null!;
    public long MaxCardValue { get; set; }
    public int MaxFacilityValue { get; set; }
    public int DefaultFacilityCode { get; set; }
}
