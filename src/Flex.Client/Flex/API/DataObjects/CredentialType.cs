namespace Flex.API.DataObjects;

/// <summary>
/// A kind of credential (card type) of the settings.
/// </summary>
public class CredentialType
{
    public int UniqueId { get; set; }
    public string Description { get; set; }
    public bool CanAssign { get; set; }
}
