using System;

namespace Flex.EntityFrameworkCore.Composites;

/// <summary>
/// Row of the table function dbo.FlexV2_TransactionTimeframe(hours, interval, start, key): the counts of one
/// time slot, read by the dashboard widget.
/// </summary>
public class TransactionTimeframe
{
    public virtual DateTime TimeStamp { get; set; }

    public virtual int Total { get; set; }

    public virtual int Granted { get; set; }

    public virtual int Denied { get; set; }

    public virtual int Alarms { get; set; }
}
