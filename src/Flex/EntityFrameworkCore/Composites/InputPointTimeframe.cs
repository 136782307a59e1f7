using System;

namespace Flex.EntityFrameworkCore.Composites;

/// <summary>
/// Row of the table function dbo.FlexV2_InputPointTypeTimeframe(hours, interval, start, key): the counts of one
/// time slot, read by the dashboard widget.
/// </summary>
public class InputPointTimeframe
{
    public virtual DateTime TimeStamp { get; set; }

    public virtual int Total { get; set; }

    public virtual int Armed { get; set; }

    public virtual int Disarmed { get; set; }

    public virtual int Faults { get; set; }
}
