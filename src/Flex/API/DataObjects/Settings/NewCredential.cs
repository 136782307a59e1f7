/*
 * Holds defaults and rules applied to newly added credentials. Each property is nullable and
 * carries a Settings attribute naming its stored setting, its converter (IntValueConverter or
 * BoolValueConverter) and its default.
 */
using Flex.API.Attributes.Settings.Helpers;

namespace Flex.API.DataObjects.Settings;

/// <summary>
/// Defaults and rules for credentials as they are added.
/// </summary>
public class NewCredential
{
    /// <summary>
    /// Defaults to 90. Tenant has a setting stored under the same name, "Default Activation", which
    /// a tenant's own row can replace.
    /// </summary>
    [Attributes.Settings.Settings(ValueConverter = typeof(IntValueConverter), Name = "Default Activation", DefaultValue = 90)]
    public int? DefaultActivation { get; set; }

    [Attributes.Settings.Settings(ValueConverter = typeof(IntValueConverter), Name = "Default Activation Card Type", DefaultValue = 1)]
    public int? DefaultActivationCardType { get; set; }

    /// <summary>
    /// Stored as "Default Card Mode", the same name that Tenant.DefaultCodeMode reads.
    /// </summary>
    [Attributes.Settings.Settings(ValueConverter = typeof(IntValueConverter), Name = "Default Card Mode", DefaultValue = 0)]
    public int? DefaultCardMode { get; set; }

    [Attributes.Settings.Settings(ValueConverter = typeof(IntValueConverter), Name = "Default Facility Code", DefaultValue = 0)]
    public int? DefaultFacilityCode { get; set; }

    /// <summary>
    /// The stored name, "Default To Deactivate New Card", is longer than the property name. It
    /// comes from Name, so renaming the property leaves the stored name unchanged.
    /// </summary>
    [Attributes.Settings.Settings(ValueConverter = typeof(BoolValueConverter), Name = "Default To Deactivate New Card", DefaultValue = false)]
    public bool? DefaultToDeactivate { get; set; }

    [Attributes.Settings.Settings(ValueConverter = typeof(BoolValueConverter), Name = "Duplicate Active Credential", DefaultValue = false)]
    public bool? DuplicateActiveCredential { get; set; }

    [Attributes.Settings.Settings(ValueConverter = typeof(BoolValueConverter), Name = "Increment Issue Code", DefaultValue = false)]
    public bool? IncrementIssueCode { get; set; }
}
