/*
 * Settable options for a certificate: a temporary-key flag, a name, a password, a store location
 * and a NameType value.
 */
using System.Security.Cryptography.X509Certificates;

namespace Flex.Identity;

public class IdentityCertificateOptions
{
    public bool UseTemporaryKey { get; set; }
    public string Name { get; set; }
    public string Password { get; set; }
    public StoreLocation Location { get; set; }
    public NameType NameType { get; set; }
}
