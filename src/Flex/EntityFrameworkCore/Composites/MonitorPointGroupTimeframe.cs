using System;

namespace Flex.EntityFrameworkCore.Composites;

/// <summary>
/// Row of the table function dbo.FlexV2_MonitorPointGroupTimeframe(hours, interval, start, key): the counts of one
/// time slot, read by the dashboard widget.
/// </summary>
public class MonitorPointGroupTimeframe
{
    public virtual DateTime TimeStamp { get; set; }

    public virtual int Total { get; set; }

    public virtual int Active { get; set; }

    public virtual int Inactive { get; set; }
}
