using Argus.Core.Security;

namespace Argus.Core.Snapshots;

/// <summary>What the collectors read from the directory for one scan.</summary>
public sealed class Snapshot
{
    public IReadOnlyList<DirectoryObject> Objects { get; init; } = [];
    public RuntimeInfo Runtime { get; init; } = new(null);
    /// <summary>Logon events aggregated per account, event id and logon type (security-log collector).</summary>
    public IReadOnlyList<LogonEvidence> LogonEvidence { get; init; } = [];
    /// <summary>Names of the collectors that ran, e.g. "ldap", "security-log", "dc-host", "sysvol".</summary>
    public IReadOnlyList<string> Collectors { get; init; } = [];
}

/// <summary>Facts about the process that ran the scan.</summary>
public sealed record RuntimeInfo(string? RunningIdentitySid);

public sealed record LogonEvidence(string AccountSid, int EventId, int LogonType, int Count);

/// <summary>One directory object: its DN, its attributes (names case-insensitive) and its parsed security descriptors.</summary>
public sealed class DirectoryObject
{
    private readonly Dictionary<string, IReadOnlyList<string>> attributes;

    public DirectoryObject(
        string dn,
        IReadOnlyDictionary<string, IReadOnlyList<string>> attributes,
        SecurityDescriptorModel? securityDescriptor = null,
        IReadOnlyDictionary<string, SecurityDescriptorModel>? sdAttributes = null)
    {
        ArgumentNullException.ThrowIfNull(dn);
        Dn = dn;
        this.attributes = new Dictionary<string, IReadOnlyList<string>>(attributes ?? new Dictionary<string, IReadOnlyList<string>>(), StringComparer.OrdinalIgnoreCase);
        SecurityDescriptor = securityDescriptor;
        SdAttributes = new Dictionary<string, SecurityDescriptorModel>(
            sdAttributes ?? new Dictionary<string, SecurityDescriptorModel>(), StringComparer.OrdinalIgnoreCase);
    }

    public string Dn { get; }

    /// <summary>String SID (S-1-...) from objectSid, or null.</summary>
    public string? ObjectSid => Get("objectSid");

    /// <summary>The nTSecurityDescriptor, or null when it could not be read.</summary>
    public SecurityDescriptorModel? SecurityDescriptor { get; }

    /// <summary>Other descriptor-valued attributes (msDS-GroupMSAMembership, msDS-AllowedToActOnBehalfOfOtherIdentity, ...).</summary>
    public IReadOnlyDictionary<string, SecurityDescriptorModel> SdAttributes { get; }

    /// <summary>First value of the attribute, or null.</summary>
    public string? Get(string attribute) =>
        attributes.TryGetValue(attribute, out var values) && values.Count > 0 ? values[0] : null;

    /// <summary>Every value of the attribute; empty when absent.</summary>
    public IReadOnlyList<string> GetAll(string attribute) =>
        attributes.TryGetValue(attribute, out var values) ? values : [];

    public bool Has(string attribute) =>
        (attributes.TryGetValue(attribute, out var values) && values.Count > 0) || SdAttributes.ContainsKey(attribute);

    /// <summary>displayName, else sAMAccountName, else the first RDN value.</summary>
    public string DisplayName()
    {
        var name = Get("displayName") ?? Get("sAMAccountName");
        if (!string.IsNullOrEmpty(name))
        {
            return name;
        }
        var comma = Dn.IndexOf(',', StringComparison.Ordinal);
        var rdn = comma < 0 ? Dn : Dn[..comma];
        var eq = rdn.IndexOf('=', StringComparison.Ordinal);
        return eq < 0 ? rdn : rdn[(eq + 1)..];
    }

    public override string ToString() => Dn;
}
