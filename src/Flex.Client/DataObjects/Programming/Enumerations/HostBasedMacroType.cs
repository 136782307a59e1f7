namespace Flex.Client.DataObjects.Programming.Enumerations;

/// <summary>
/// What a host based macro applies to; the API keeps Credential at 3.
/// </summary>
public enum HostBasedMacroType
{
    None = 0,
    Credential = 3
}
