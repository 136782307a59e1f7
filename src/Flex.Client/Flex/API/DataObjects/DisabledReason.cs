namespace Flex.API.DataObjects;

/// <summary>
/// Why a credential is disabled, as the settings list them.
/// </summary>
public class DisabledReason
{
    public int UniqueKey { get; set; }
    public string Description { get; set; }
}
