using System;

namespace Flex.EntityFrameworkCore.Composites;

/// <summary>
/// Row of the table function dbo.FlexV2_MacrosTimeframe(hours, interval, start, key): the counts of one
/// time slot, read by the dashboard widget.
/// </summary>
public class MacrosTimeframe
{
    public virtual DateTime TimeStamp { get; set; }

    public virtual int Total { get; set; }

    public virtual int Executed { get; set; }

    public virtual int Resumed { get; set; }

    public virtual int NoAction { get; set; }
}
