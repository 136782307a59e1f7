/*
 * Plain settable options for external and internal URLs, HSTS, base path, proxy mode and a
 * certificate-forwarding header name.
 */
namespace Flex.Identity;

public class GeneralOptions
{
    public string ExternalUrl { get; set; }
    public string InternalUrl { get; set; }
    public bool UseHsts { get; set; }
    public string BasePath { get; set; }
    public bool NonIisProxy { get; set; }
    public string CertificateForwardingHeader { get; set; }
}
