using Flex.Client.DataObjects.Privileges;

namespace Flex.Client.DataObjects.Hardware;

/// <summary>
/// An alarm as the API sends it.
/// </summary>
public class Alarm
{
    public int UniqueId { get; set; }
    public int EventDescriptionId { get; set; }
    public int Priority { get; set; }
    public int Count { get; set; }
    public AlarmStatus Status { get; set; }
    public AlarmNotification Notification { get; set; }
    public DateTime Transaction { get; set; }
    public string? HardwareAddress { get; set; }
    public string? HardwareDescription { get; set; }
    public Guid? HardwareUniqueKey { get; set; }

    /// <summary>
    /// The right of this alarm's priority in a run of rights kept per priority: the run's first
    /// right is for priority 1, the next for priority 2, and so on.
    /// </summary>
    public UserRights PriorityToRight(UserRights first) => first + Math.Max(Priority, 1) - 1;
}
