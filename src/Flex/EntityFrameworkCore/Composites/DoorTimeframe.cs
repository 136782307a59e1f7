using System;

namespace Flex.EntityFrameworkCore.Composites;

/// <summary>
/// Row of the table function dbo.FlexV2_DoorTimeframe(hours, interval, start, key): the counts of one
/// time slot, read by the dashboard widget.
/// </summary>
public class DoorTimeframe
{
    public virtual DateTime TimeStamp { get; set; }

    public virtual int Total { get; set; }

    public virtual int Forced { get; set; }

    public virtual int Held { get; set; }

    public virtual int Closed { get; set; }

    public virtual int Granted { get; set; }

    public virtual int Denied { get; set; }
}
