/*
 * Builds an in-memory snapshot of a small lab domain and two checks that evaluate it. Snapshot
 * assembles its objects through Obj. Scan wraps the checks' output into one ScanResult. Both
 * checks build their findings through Finding, so a finding's id depends only on the check id and
 * the object GUID. The sqlDelegation flag switches svc-sql's userAccountControl between 524800
 * (0x80200, with the 0x80000 delegation bit) and 512 (0x200, without it).
 */
using System.Security.Cryptography;
using System.Text;
using Argus.Core.Checks;
using Argus.Core.Model;
using Argus.Core.Snapshots;

namespace Argus.Example;

/// <summary>A small lab domain "corp.lab" as a collector would have read it, and two checks over it.</summary>
public static class Lab
{
    /// <summary>
    /// Every object's SID is this prefix plus "-" plus its RID. For example, RID "512" gives a
    /// domain SID ending in 512, which Tier0Set seeds as a tier-0 group.
    /// </summary>
    public const string Domain = "S-1-5-21-1000-2000-3000";
    /// <summary>
    /// This matches the Dn that Obj produces for cn "Domain Admins", so memberOf values point at
    /// that group object.
    /// </summary>
    public const string DomainAdmins = "CN=Domain Admins,CN=Users,DC=corp,DC=lab";

    public static DirectoryObject Obj(string cn, string guid, string rid, params (string Name, string[] Values)[] attributes)
    {
        // ToDictionary throws if two attributes share a name, ignoring case.
        var all = attributes.ToDictionary(a => a.Name, a => (IReadOnlyList<string>)a.Values, StringComparer.OrdinalIgnoreCase);
        // These two are set after the caller's attributes, so any objectGUID or objectSid passed
        // in is overwritten.
        all["objectGUID"] = [guid];
        all["objectSid"] = [Domain + "-" + rid];
        // The account name defaults to cn unless the caller supplied sAMAccountName.
        all["sAMAccountName"] = all.TryGetValue("sAMAccountName", out var sam) ? sam : [cn];
        return new DirectoryObject("CN=" + cn + ",CN=Users,DC=corp,DC=lab", all);
    }

    /// <summary>The lab; <paramref name="sqlDelegation"/> says whether svc-sql still has unconstrained delegation.</summary>
    public static Snapshot Snapshot(bool sqlDelegation) => new()
    {
        Collectors = ["ldap"],
        Runtime = new RuntimeInfo(Domain + "-1110"),
        Objects =
        [
            Obj("Domain Admins", "00000000-0000-0000-0000-000000000512", "512", ("objectClass", ["top", "group"]),
                ("member", ["CN=Administrator,CN=Users,DC=corp,DC=lab", "CN=svc-backup,CN=Users,DC=corp,DC=lab"])),
            Obj("Administrator", "00000000-0000-0000-0000-000000000500", "500", ("objectClass", ["top", "person", "user"]),
                ("userAccountControl", ["512"]), ("memberOf", [DomainAdmins])),
            Obj("svc-backup", "00000000-0000-0000-0000-000000001101", "1101", ("objectClass", ["top", "person", "user"]),
                ("userAccountControl", ["512"]), ("servicePrincipalName", ["backup/bk01.corp.lab"]), ("memberOf", [DomainAdmins])),
            Obj("svc-sql", "00000000-0000-0000-0000-000000001102", "1102", ("objectClass", ["top", "person", "user"]),
                ("userAccountControl", [sqlDelegation ? "524800" : "512"]), ("servicePrincipalName", ["MSSQLSvc/sql01.corp.lab:1433"])),
            Obj("krbtgt", "00000000-0000-0000-0000-000000000502", "502", ("objectClass", ["top", "person", "user"]),
                ("userAccountControl", ["524802"])),
            Obj("svc-runner", "00000000-0000-0000-0000-000000001110", "1110", ("objectClass", ["top", "person", "user"]),
                ("userAccountControl", ["524800"]), ("servicePrincipalName", ["http/tools.corp.lab"])),
        ],
    };

    /// <summary>
    /// Findings are flattened in the order the checks are enumerated. SnapshotId is derived from
    /// scanId alone.
    /// </summary>
    public static ScanResult Scan(string scanId, ScanContext context, DateTimeOffset asOf, IEnumerable<ICheck> checks) => new()
    {
        ScanId = scanId,
        SnapshotId = "snap-" + scanId,
        ForestDns = "corp.lab",
        AsOf = asOf,
        ConfigHashes = new Dictionary<string, string> { ["checks.json"] = "lab" },
        Findings = checks.SelectMany(c => c.Evaluate(context).Findings).ToList(),
    };

    /// <summary>
    /// The id is lowercase hex SHA-256 of "checkId|objectGUID". The same check on the same object
    /// therefore gets the same id in every scan, which lets stored scans be matched and diffed.
    /// </summary>
    public static Finding Finding(string checkId, Severity severity, DirectoryObject o, ScanContext context) => new()
    {
        FindingId = Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(checkId + "|" + o.Get("objectGUID")))),
        CheckId = checkId,
        Severity = severity,
        Subject = new FindingSubject(new UntrustedText(o.Dn), new UntrustedText(o.DisplayName()), o.ObjectSid, o.Get("objectGUID")),
        SubjectIdentityKind = context.KindOf(o),
    };
}

/// <summary>ADX-KRB-001: an account other than a DC trusted for unconstrained delegation.</summary>
public sealed class UnconstrainedDelegationCheck : ICheck
{
    /// <summary>
    /// Objects whose userAccountControl is missing or not an integer are skipped. In the lab,
    /// krbtgt (524802) and svc-runner (524800) carry bit 0x80000 in every scan, and svc-sql carries
    /// it only when sqlDelegation is true.
    /// </summary>
    public CheckResult Evaluate(ScanContext context) => new(context.Snapshot.Objects
        .Where(o => int.TryParse(o.Get("userAccountControl"), out var uac) && (uac & 0x80000) != 0
            && context.KindOf(o) is not Argus.Core.Identity.IdentityKind.DomainController)
        .Select(o => Lab.Finding("ADX-KRB-001", Severity.High, o, context)).ToList());
}

/// <summary>ADX-PRIV-001: a non-human identity directly in a tier-0 group.</summary>
public sealed class NonHumanInTier0Check : ICheck
{
    /// <summary>
    /// Tier-0 DNs that resolve to no object are dropped. Nested groups are already in
    /// Tier0GroupDns, so their direct members are covered too. In the lab, only svc-backup
    /// qualifies: it has an SPN, so it is a ServiceAccount, while Administrator has none and
    /// classifies as Human.
    /// </summary>
    public CheckResult Evaluate(ScanContext context) => new(context.Tier0.Tier0GroupDns
        .Select(context.Index.ByDn).OfType<DirectoryObject>()
        .SelectMany(context.Index.DirectMembers)
        .Where(m => context.NhiByDn.ContainsKey(m.Dn))
        .Select(o => Lab.Finding("ADX-PRIV-001", Severity.Critical, o, context)).ToList());
}
