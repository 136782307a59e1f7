namespace Flex.API.DataObjects;

/// <summary>
/// Describes a personnel tenant
/// </summary>
public class Tenant
{
    /// <summary>
    /// The archive profile of the tenant
    /// </summary>
    public string ArchiveProfile { get; set; }

    /// <summary>
    /// The tenant description
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// The tenant name
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// The tenant unique identifier
    /// </summary>
    public int UniqueId { get; set; }
}
