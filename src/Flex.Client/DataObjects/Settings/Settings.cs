/*
 * Gathers the global settings in one object; each collection and group starts empty rather than
 * null.
 */
using Flex.API.DataObjects;
using Flex.Client.DataObjects.CardholderDetails;

namespace Flex.Client.DataObjects.Settings;

/// <summary>
/// The global settings from /api/v2/settings/global.
/// </summary>
public class Settings
{
    public Segregation Segregation { get; set; } = new();
    public NewCredential NewCredential { get; set; } = new();
    public Badging Badging { get; set; } = new();
    /// <summary>
    /// A tenant's null values keep the global setting; its non-null ones take that setting's place
    /// for that tenant.
    /// </summary>
    public Dictionary<int, Tenant> Tenants { get; set; } = new();
    public List<CredentialType> CredentialTypes { get; set; } = new();
    public List<CardholderType> CardholderTypes { get; set; } = new();
    public List<DisabledReason> DisableReasons { get; set; } = new();
    public List<CardMode> CardModes { get; set; } = new();
    public CustomPersonField? CustomPersonField { get; set; }
    public bool? ForceFacilityCodeUse { get; set; }
    public string? AuthorityUrl { get; set; }
    public bool? PredefinedDispatchers { get; set; }
    /// <summary>
    /// Unlike the lists above, this one has no initializer and can be null.
    /// </summary>
    public List<Acknowledgment>? Acknowledgments { get; set; }
}
