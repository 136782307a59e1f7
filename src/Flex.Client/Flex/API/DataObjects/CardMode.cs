namespace Flex.API.DataObjects;

/// <summary>
/// A card mode of the settings.
/// </summary>
public class CardMode
{
    public int UniqueKey { get; set; }
    public string Description { get; set; }
    public int Multiplier { get; set; }
}
