namespace Flex.API.DataObjects;

/// <summary>
/// Describes a personnel group.
/// </summary>
public class PersonnelGroup
{
    /// <summary>
    /// A description for the group.
    /// </summary>
    public virtual string Description { get; set; }

    /// <summary>
    /// The number of personnel within the group.
    /// </summary>
    public virtual int MemberCount { get; set; }

    /// <summary>
    /// The name of the group.
    /// </summary>
    public virtual string Name { get; set; }

    /// <summary>
    /// The unique identifier for the personnel group.
    /// </summary>
    public virtual System.Guid UniqueKey { get; set; }

    /// <summary>
    /// The tenant the personnel belongs to.
    /// </summary>
    public virtual int? TenantId { get; set; }
}
