using Flex.Client.DataObjects.Hardware.Enumerations;
using System;
using System.Collections.Generic;

namespace Flex.Client.DataObjects.Hardware;

/// <summary>
/// A schedule definition. HostMacro and ThreatManager are plain integers passed through as
/// received.
/// </summary>
public class TimeSchedule
{
    #region Properties
    public string? Description { get; set; }
    public int HostMacro { get; set; }

    /// <summary>
    /// Used to determine how the schedule is being driven. Variable driven
    /// schedules must also specify the Set that will be driving the schedule.
    /// </summary>
    public TimeScheduleMode Mode { get; set; }

    public Guid Set { get; set; }

    public int ThreatManager { get; set; }

    public Guid UniqueKey { get; set; }

    /// <summary>
    /// Starts as an empty list, so intervals can be added without a null check.
    /// </summary>
    public List<TimeScheduleInterval> Intervals { get; set; } = new();
    #endregion

}
