using Argus.Core.Snapshots;

namespace Argus.Core.Identity;

/// <summary>What kind of identity a directory object is. Aliases keep the older names working.</summary>
public enum IdentityKind
{
    Unknown,
    Human,
    ServiceAccount,
    ServiceUser = ServiceAccount,
    ManagedServiceAccount,
    StandaloneManagedServiceAccount = ManagedServiceAccount,
    GroupManagedServiceAccount,
    DelegatedManagedServiceAccount,
    MachineAccount,
    DomainController,
    SyncInfrastructure,
    InfrastructureAccount,
    Krbtgt,
}

/// <summary>The infrastructure role an account plays. Aliases keep the older names working.</summary>
public enum InfraRole
{
    None,
    /// <summary>Entra Connect sync account (MSOL_*).</summary>
    AzureAdConnectSync,
    AadConnectSync = AzureAdConnectSync,
    /// <summary>Entra Connect / cloud sync account under its other names (AAD_*, Sync_*).</summary>
    AzureAdConnectSyncAlt,
    /// <summary>Seamless SSO computer account (AZUREADSSOACC$).</summary>
    SsoServiceAccount,
    /// <summary>AD FS service account.</summary>
    AdfsServiceAccount,
    AdfsService = AdfsServiceAccount,
    KrbTgt,
    /// <summary>Managed service account (sMSA, gMSA, dMSA).</summary>
    MsaService,
}

public sealed record IdentityClassification(IdentityKind Kind, InfraRole InfraRole);

/// <summary>A non-human identity and the hosts that depend on it (from its service principal names).</summary>
public sealed record NonHumanIdentity(string Dn, IdentityKind Kind, IReadOnlyList<string> DependentHosts);

/// <summary>Classifies a directory object from its object classes, account control flags and names.</summary>
public static class IdentityClassifier
{
    private const int ServerTrustAccount = 0x2000, PartialSecretsAccount = 0x4000000;

    public static IdentityClassification Classify(DirectoryObject o)
    {
        ArgumentNullException.ThrowIfNull(o);
        var classes = o.GetAll("objectClass");
        bool Is(string c) => classes.Contains(c, StringComparer.OrdinalIgnoreCase);
        var sam = o.Get("sAMAccountName") ?? string.Empty;
        _ = int.TryParse(o.Get("userAccountControl"), out var uac);

        if (sam.Equals("krbtgt", StringComparison.OrdinalIgnoreCase) || sam.StartsWith("krbtgt_", StringComparison.OrdinalIgnoreCase))
            return new(IdentityKind.Krbtgt, InfraRole.KrbTgt);
        if (Is("msDS-GroupManagedServiceAccount"))
            return new(IdentityKind.GroupManagedServiceAccount, InfraRole.MsaService);
        if (Is("msDS-DelegatedManagedServiceAccount"))
            return new(IdentityKind.DelegatedManagedServiceAccount, InfraRole.MsaService);
        if (Is("msDS-ManagedServiceAccount"))
            return new(IdentityKind.ManagedServiceAccount, InfraRole.MsaService);
        if (Is("computer"))
        {
            if (sam.Equals("AZUREADSSOACC$", StringComparison.OrdinalIgnoreCase))
                return new(IdentityKind.InfrastructureAccount, InfraRole.SsoServiceAccount);
            return (uac & (ServerTrustAccount | PartialSecretsAccount)) != 0
                ? new(IdentityKind.DomainController, InfraRole.None)
                : new(IdentityKind.MachineAccount, InfraRole.None);
        }
        if (Is("user"))
        {
            if (sam.StartsWith("MSOL_", StringComparison.OrdinalIgnoreCase))
                return new(IdentityKind.SyncInfrastructure, InfraRole.AzureAdConnectSync);
            if (sam.StartsWith("AAD_", StringComparison.OrdinalIgnoreCase) || sam.StartsWith("Sync_", StringComparison.OrdinalIgnoreCase))
                return new(IdentityKind.SyncInfrastructure, InfraRole.AzureAdConnectSyncAlt);
            var spns = o.GetAll("servicePrincipalName");
            if (spns.Count > 0)
            {
                var adfs = sam.Contains("adfs", StringComparison.OrdinalIgnoreCase)
                    && spns.Any(s => s.StartsWith("http/", StringComparison.OrdinalIgnoreCase) || s.StartsWith("host/", StringComparison.OrdinalIgnoreCase));
                return new(IdentityKind.ServiceAccount, adfs ? InfraRole.AdfsServiceAccount : InfraRole.None);
            }
            return new(IdentityKind.Human, InfraRole.None);
        }
        return new(IdentityKind.Unknown, InfraRole.None);
    }

    /// <summary>Host part of each service principal name ("MSSQLSvc/sql01.corp.lab:1433" gives "sql01.corp.lab"), distinct, sorted.</summary>
    public static IReadOnlyList<string> DependentHosts(DirectoryObject o) =>
        o.GetAll("servicePrincipalName")
            .Select(s => s.Split('/'))
            .Where(p => p.Length >= 2 && p[1].Length > 0)
            .Select(p => p[1].Split(':')[0])
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .Order(StringComparer.OrdinalIgnoreCase)
            .ToList();
}
