namespace Flex.API.DataObjects;

/// <summary>
/// A kind of cardholder of the settings.
/// </summary>
public class CardholderType
{
    public int UniqueId { get; set; }
    public string Description { get; set; }
    public bool CanAssign { get; set; }
}
