using Flex.Client.DataObjects.Privileges;

namespace Flex.Client.DataObjects.Hardware;

/// <summary>
/// An alarm as the API sends it; the dashboard shows it as the hardware item it came from.
/// </summary>
public class Alarm : HardwareTreeItem
{
    public int UniqueId { get; set; }
    public int EventDescriptionId { get; set; }
    public int Priority { get; set; }
    public int Count { get; set; }
    public AlarmStatus Status { get; set; }
    public AlarmNotification Notification { get; set; }
    public DateTime Transaction { get; set; }
    public string? HardwareAddress { get => Address; set => Address = value; }
    public string? HardwareDescription { get => Description; set => Description = value; }
    public Guid? HardwareUniqueKey { get => UniqueKey; set => UniqueKey = value; }
    public string? HardwareType { get => Type; set => Type = value; }

    /// <summary>
    /// The right of this alarm's priority in a run of rights kept per priority: the run's first
    /// right is for priority 1, the next for priority 2, and so on.
    /// </summary>
    public UserRights PriorityToRight(UserRights first) => first + Math.Max(Priority, 1) - 1;
}
