using System;

namespace Flex.EntityFrameworkCore.Composites;

/// <summary>
/// Row of the table function dbo.FlexV2_DoorAccessLevelUsage(key, profile): an access
/// level or group that includes the door.
/// </summary>
public class DoorAccessLevelUsage
{
    public virtual int? SrcSystem { get; set; }

    public virtual string Description { get; set; }

    public virtual DateTime? Activation { get; set; }

    public virtual DateTime? Deactivation { get; set; }

    public virtual int? EscortCode { get; set; }

    public virtual int? SubGroupType { get; set; }
}
