using System;

namespace Flex.EntityFrameworkCore.Composites;

/// <summary>
/// Row of the table function dbo.FlexV2_AccessLevelsByGroupId(group): an access level that a group
/// gives to one credential on one controller.
/// </summary>
public class AccessLevelGroupLevel
{
    public virtual Guid UniqueKey { get; set; }

    public virtual int CredentialID { get; set; }

    public virtual Guid CredentialKey { get; set; }

    public virtual int TenantID { get; set; }

    public virtual int Site { get; set; }

    public virtual int Controller { get; set; }

    public virtual int AccessLevelId { get; set; }

    public virtual string Description { get; set; }

    public virtual int TotalCount { get; set; }

    public virtual decimal? Packed { get; set; }
}
