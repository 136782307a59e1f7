/*
 * Named group of time schedules with a unique key and a default flag; Description and the list are
 * marked nullable.
 */
using System;
using System.Collections.Generic;

namespace Flex.Client.DataObjects.Hardware;

public class TimeScheduleSet
{
    public string? Description { get; set; }
    public List<TimeSchedule>? TimeSchedules { get; set; }
    public Guid UniqueKey { get; set; }
    public bool Default { get; set; }
}
