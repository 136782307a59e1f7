namespace Flex.Client.DataObjects.Settings;

/// <summary>
/// The values a new credential starts with.
/// </summary>
public class NewCredential
{
    public int? DefaultActivation { get; set; }
    public int? DefaultActivationCardType { get; set; }
    public int? DefaultCardMode { get; set; }
    public int? DefaultFacilityCode { get; set; }
    public bool? DefaultToDeactivate { get; set; }
}
