namespace Flex.Client.DataObjects.Hardware;

/// <summary>
/// One hardware item of an access level group, with its time schedule or floor group.
/// </summary>
public class AccessLevelGroupItem
{
    public Guid UniqueKey { get; set; }
    public string? Type { get; set; }
    public string? Address { get; set; }
    public string? Description { get; set; }
    public Guid? TimeScheduleKey { get; set; }
    public string? TimeScheduleDescription { get; set; }
    public Guid? FloorGroupKey { get; set; }
    public string? FloorGroupDescription { get; set; }
}
