using System.Collections.Concurrent;
using Argus.Core.Identity;
using Argus.Core.Security;
using Argus.Core.Snapshots;

namespace Argus.Core.Model;

/// <summary>
/// Everything the checks, planner and guards read about one snapshot: the object index, the tier-0
/// groups, the identity classification, the non-human identities and (when built) the path graph.
/// </summary>
public sealed class ScanContext
{
    private readonly ConcurrentDictionary<string, IdentityClassification> classifications = new(StringComparer.OrdinalIgnoreCase);

    public ScanContext(Snapshot snapshot, bool buildPaths = true)
    {
        ArgumentNullException.ThrowIfNull(snapshot);
        Snapshot = snapshot;
        Index = new DirectoryIndex(snapshot.Objects);
        Tier0 = new Tier0Set(Index, snapshot.Objects);
        Paths = buildPaths ? new PathGraph(Index, snapshot.Objects) : null;
        NhiByDn = snapshot.Objects
            .Select(o => (Object: o, Kind: KindOf(o)))
            .Where(x => x.Kind is not (IdentityKind.Unknown or IdentityKind.Human))
            .ToDictionary(x => x.Object.Dn, x => new NonHumanIdentity(x.Object.Dn, x.Kind, IdentityClassifier.DependentHosts(x.Object)), StringComparer.OrdinalIgnoreCase);
    }

    public Snapshot Snapshot { get; }
    public DirectoryIndex Index { get; }
    public Tier0Set Tier0 { get; }
    /// <summary>Null when the path graph was not built for this scan.</summary>
    public PathGraph? Paths { get; }
    public IReadOnlyDictionary<string, NonHumanIdentity> NhiByDn { get; }

    public bool HasCollector(string name) => Snapshot.Collectors.Contains(name, StringComparer.OrdinalIgnoreCase);

    public IdentityKind KindOf(DirectoryObject o) => ClassificationOf(o).Kind;

    public IdentityClassification ClassificationOf(DirectoryObject o) =>
        classifications.GetOrAdd(o.Dn, _ => IdentityClassifier.Classify(o));
}

/// <summary>Lookups over the snapshot's objects by GUID, DN and SID (all case-insensitive).</summary>
public sealed class DirectoryIndex
{
    private readonly Dictionary<string, DirectoryObject> byDn = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, DirectoryObject> byGuid = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, DirectoryObject> bySid = new(StringComparer.OrdinalIgnoreCase);

    public DirectoryIndex(IEnumerable<DirectoryObject> objects)
    {
        foreach (var o in objects)
        {
            byDn[o.Dn] = o;
            if (o.Get("objectGUID") is { } guid)
                byGuid[Normalise(guid)] = o;
            if (o.ObjectSid is { } sid)
                bySid[sid] = o;
        }
    }

    public DirectoryObject? ByGuid(string objectGuid) =>
        objectGuid is not null && byGuid.TryGetValue(Normalise(objectGuid), out var o) ? o : null;

    public DirectoryObject? ByDn(string dn) => dn is not null && byDn.TryGetValue(dn, out var o) ? o : null;

    public DirectoryObject? BySid(string sid) => sid is not null && bySid.TryGetValue(sid, out var o) ? o : null;

    /// <summary>The group's direct members (its member values that resolve to objects).</summary>
    public IEnumerable<DirectoryObject> DirectMembers(DirectoryObject group) =>
        group.GetAll("member").Select(ByDn).OfType<DirectoryObject>();

    /// <summary>Display name of the SID's object with the SID in brackets, or the bare SID when unknown.</summary>
    public string NameOfSid(string sid) =>
        BySid(sid) is { } o ? o.DisplayName() + " (" + sid + ")" : sid;

    private static string Normalise(string guid) => Guid.TryParse(guid, out var g) ? g.ToString("D") : guid;
}

/// <summary>The tier-0 groups: the built-in privileged groups and every group nested into them.</summary>
public sealed class Tier0Set
{
    /// <summary>Domain-relative RIDs of tier-0 groups (Domain Admins, Domain Controllers, Schema Admins, Enterprise Admins, Key Admins, Enterprise Key Admins).</summary>
    private static readonly uint[] DomainRids = [512, 516, 518, 519, 526, 527];
    /// <summary>BUILTIN Administrators, Account/Server/Print/Backup Operators.</summary>
    private static readonly string[] BuiltinSids = ["S-1-5-32-544", "S-1-5-32-548", "S-1-5-32-549", "S-1-5-32-550", "S-1-5-32-551"];

    public Tier0Set(DirectoryIndex index, IEnumerable<DirectoryObject> objects)
    {
        var groups = objects.Where(o => o.GetAll("objectClass").Contains("group", StringComparer.OrdinalIgnoreCase)).ToList();
        var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var queue = new Queue<DirectoryObject>(groups.Where(g => g.ObjectSid is { } sid
            && (BuiltinSids.Contains(sid, StringComparer.OrdinalIgnoreCase)
                || (sid.StartsWith("S-1-5-21-", StringComparison.OrdinalIgnoreCase) && WellKnownSids.RidOf(sid) is { } rid && DomainRids.Contains(rid)))));
        // Nested groups inherit tier 0: walk member links down from the seeds.
        while (queue.TryDequeue(out var group))
        {
            if (!set.Add(group.Dn))
                continue;
            foreach (var member in index.DirectMembers(group).Where(m => m.GetAll("objectClass").Contains("group", StringComparer.OrdinalIgnoreCase)))
                queue.Enqueue(member);
        }
        Tier0GroupDns = set;
    }

    public IReadOnlySet<string> Tier0GroupDns { get; }
}

/// <summary>
/// Control edges between objects: a member controls what its groups control, and a trustee with a
/// write-class allow ACE controls the object. <see cref="BlastRadius"/> counts what an object reaches.
/// </summary>
public sealed class PathGraph
{
    /// <summary>GenericAll, GenericWrite, WriteDacl, WriteOwner, WriteProperty, Self, ControlAccess (extended rights).</summary>
    private const uint ControlMask = 0x10000000 | 0x40000000 | 0x00040000 | 0x00080000 | 0x20 | 0x8 | 0x100;
    private readonly Dictionary<string, HashSet<string>> edges = new(StringComparer.OrdinalIgnoreCase);

    public PathGraph(DirectoryIndex index, IEnumerable<DirectoryObject> objects)
    {
        foreach (var o in objects)
        {
            foreach (var group in o.GetAll("memberOf"))
                Edge(o.Dn, group);
            foreach (var member in o.GetAll("member"))
                Edge(member, o.Dn);
            foreach (var ace in o.SecurityDescriptor?.Dacl ?? [])
            {
                if (ace.IsAllow && (ace.AccessMask & ControlMask) != 0 && index.BySid(ace.TrusteeSid) is { } trustee && trustee.Dn != o.Dn)
                    Edge(trustee.Dn, o.Dn);
            }
        }
    }

    /// <summary>Number of distinct objects reachable from the DN over control edges (the object itself excluded).</summary>
    public int BlastRadius(string dn)
    {
        var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { dn };
        var queue = new Queue<string>([dn]);
        while (queue.TryDequeue(out var at))
        {
            foreach (var next in edges.GetValueOrDefault(at) ?? [])
            {
                if (seen.Add(next))
                    queue.Enqueue(next);
            }
        }
        return seen.Count - 1;
    }

    private void Edge(string from, string to)
    {
        if (!edges.TryGetValue(from, out var set))
            edges[from] = set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        set.Add(to);
    }
}
