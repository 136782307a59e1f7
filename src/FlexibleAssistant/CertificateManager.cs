namespace FlexibleAssistant;

using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

/// <summary>
/// Reads the LocalMachine "My" store, the store that the 443 binding names.
/// </summary>
public static class CertificateManager
{
    /// <summary>
    /// The installed certificate with this thumbprint, or null when there is none.
    /// </summary>
    public static X509Certificate2 GetCertificateByThumbprint(string thumbprint)
    {
        using var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
        store.Open(OpenFlags.ReadOnly);
        return store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false).OfType<X509Certificate2>().FirstOrDefault();
    }

    public static List<X509Certificate2> GetCertificatesFromStore()
    {
        using var store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
        store.Open(OpenFlags.ReadOnly);
        return store.Certificates.OfType<X509Certificate2>().ToList();
    }
}
