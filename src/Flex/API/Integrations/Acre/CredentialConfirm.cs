/*
 * Pairs a numeric credential with its Uuid for the Acre integration.
 */
namespace Flex.API.Integrations.Acre;

public class CredentialConfirm
{
    public ulong Credential { get; set; }
    public string Uuid { get; set; }
}
