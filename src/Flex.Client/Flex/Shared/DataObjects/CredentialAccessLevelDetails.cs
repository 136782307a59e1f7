namespace Flex.Shared.DataObjects
{
    /// <summary>
    /// The access levels of one credential, as the cardholder details send them.
    /// </summary>
    public class CredentialAccessLevelDetails
    {
    }
}
