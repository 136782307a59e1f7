/*
 * Holds one tenant's overrides of some credential and personnel settings. Each Tenant attribute
 * gives the stored setting name, a converter and the TenantName pattern "{name}_T{tenantIndex}".
 * Unlike the global settings, none of these attributes sets a DefaultValue.
 */
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;

namespace Flex.API.DataObjects.Settings;

/// <summary>
/// One tenant's settings: the tenant's own rows ("{name}_T{tenantIndex}") where they exist, else
/// the global ones.
/// </summary>
public class Tenant
{
    /// <summary>
    /// The same stored names as NewCredential's "Default Activation" and "Default Facility Code",
    /// which default to 90 and 0 at the global level.
    /// </summary>
    [Tenant(ValueConverter = typeof(IntValueConverter), Name = "Default Activation", TenantName = "{name}_T{tenantIndex}")]
    public int? DefaultActivation { get; set; }

    [Tenant(ValueConverter = typeof(IntValueConverter), Name = "Default Facility Code", TenantName = "{name}_T{tenantIndex}")]
    public int? DefaultFacilityCode { get; set; }

    /// <summary>
    /// The property is called DefaultCodeMode, but its stored name is "Default Card Mode", the same
    /// one NewCredential.DefaultCardMode uses.
    /// </summary>
    [Tenant(ValueConverter = typeof(IntValueConverter), Name = "Default Card Mode", TenantName = "{name}_T{tenantIndex}")]
    public int? DefaultCodeMode { get; set; }

    [Tenant(ValueConverter = typeof(BoolValueConverter), Name = "Default To Deactivate New Card", TenantName = "{name}_T{tenantIndex}")]
    public bool? DefaultToDeactivateNewCard { get; set; }

    /// <summary>
    /// Both quantity settings are int? values read with IntValueConverter.
    /// </summary>
    [Tenant(ValueConverter = typeof(IntValueConverter), Name = "Personnel Card Quantity", TenantName = "{name}_T{tenantIndex}")]
    public int? PersonnelCardQuantity { get; set; }

    [Tenant(ValueConverter = typeof(BoolValueConverter), Name = "Personnel Field Prompts", TenantName = "{name}_T{tenantIndex}")]
    public bool? PersonnelFieldPrompts { get; set; }

    [Tenant(ValueConverter = typeof(IntValueConverter), Name = "Personnel Picture Quantity", TenantName = "{name}_T{tenantIndex}")]
    public int? PersonnelPictureQuantity { get; set; }

    /// <summary>
    /// A nested group created at construction. Settings also carries its own CustomPersonField
    /// outside any tenant.
    /// </summary>
    public CustomPersonField CustomPersonField { get; set; } = new();
}
