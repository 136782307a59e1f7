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

    // The tenant's own values of the settings; null keeps the global one.
    public int? DefaultActivation { get; set; }
    public int? DefaultCodeMode { get; set; }
    public int? DefaultFacilityCode { get; set; }
    public bool? DefaultToDeactivateNewCard { get; set; }
    public Settings.CustomPersonField? CustomPersonField { get; set; }
}
