namespace Flex.Client.DataObjects.CardholderDetails;

public class Tenant
{
    public string ArchiveProfile { get; set; } = null!;
    public string Description { get; set; } = null!;
    public string Name { get; set; } = null!;
    /// <summary>
    /// Numeric identifier, separate from the string Name.
    /// </summary>
    public int UniqueId { get; set; }
}
