namespace Flex.API.DataObjects.Settings;

/// <summary>
/// Threat level texts of the situation manager.
/// </summary>
public class SituationManager
{
    public ManagerDescription ManagerDescriptions { get; set; } = new();

    public ManagerText ManagerText { get; set; } = new();
}
