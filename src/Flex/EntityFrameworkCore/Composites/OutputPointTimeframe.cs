using System;

namespace Flex.EntityFrameworkCore.Composites;

/// <summary>
/// Row of the table function dbo.FlexV2_OutputPointTypeTimeframe(hours, interval, start, key): the counts of one
/// time slot, read by the dashboard widget.
/// </summary>
public class OutputPointTimeframe
{
    public virtual DateTime TimeStamp { get; set; }

    public virtual int Total { get; set; }

    public virtual int Activated { get; set; }

    public virtual int Deactivated { get; set; }
}
