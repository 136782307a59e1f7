namespace Flex.API.DataObjects.Settings.Station;

/// <summary>
/// The station's badge printing settings.
/// </summary>
public class StationBadging
{
    public Epad Epad { get; set; } = new();
}
