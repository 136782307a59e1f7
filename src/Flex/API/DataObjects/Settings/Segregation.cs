using Flex.API.Attributes.Settings.Helpers;

namespace Flex.API.DataObjects.Settings;

/// <summary>
/// Tenant segregation: whether records are split by tenant, and whether operators see only their
/// tenants' controllers.
/// </summary>
public class Segregation
{
    [Attributes.Settings.Settings(ValueConverter = typeof(BoolValueConverter), Name = "Uses Segregation", DefaultValue = false)]
    public bool? UsesSegregation { get; set; }

    [Attributes.Settings.Settings(ValueConverter = typeof(BoolValueConverter), Name = "Uses Segregation-SSP Lists", DefaultValue = false)]
    public bool? UseTenentSSPLists { get; set; }
}
