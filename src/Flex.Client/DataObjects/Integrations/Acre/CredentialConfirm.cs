/*
 * Plain data holder pairing a ulong credential value with a string Uuid.
 */
namespace Flex.Client.DataObjects.Integrations.Acre;

public class CredentialConfirm
{
    public ulong Credential { get; set; }
    public string Uuid { get; set; }
}
