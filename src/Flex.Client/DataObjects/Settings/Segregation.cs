namespace Flex.Client.DataObjects.Settings;

/// <summary>
/// Whether cardholders are kept apart by tenant.
/// </summary>
public class Segregation
{
    public bool? UsesSegregation { get; set; }
}
