using Argus.Core.Identity;
using Argus.Core.Model;

namespace Argus.Core.Checks;

public enum Severity
{
    Info,
    Low,
    Medium,
    High,
    Critical,
}

/// <summary>Text that came from the directory or tenant (attacker-influenced); rendered only through escaping surfaces.</summary>
public sealed record UntrustedText(string Value)
{
    public override string ToString() => Value;
}

/// <summary>The object a finding is about.</summary>
public sealed record FindingSubject(UntrustedText Dn, UntrustedText? Name, string? Sid, string ObjectGuid);

/// <summary>One evidence line: tool-written text, directory-sourced text, or both.</summary>
public sealed record EvidenceItem(string? Trusted, UntrustedText? Untrusted = null);

/// <summary>One finding of one check on one subject. <see cref="FindingId"/> is a stable fingerprint (at least 16 characters).</summary>
public sealed record Finding
{
    public required string FindingId { get; init; }
    public required string CheckId { get; init; }
    public required Severity Severity { get; init; }
    public required FindingSubject Subject { get; init; }
    /// <summary>What distinguishes this finding on its subject, e.g. the trustee SID of an ACE finding.</summary>
    public string EvidenceKey { get; init; } = string.Empty;
    public IReadOnlyList<EvidenceItem> Evidence { get; init; } = [];
    public IdentityKind SubjectIdentityKind { get; init; }
}

/// <summary>What one check found.</summary>
public sealed record CheckResult(IReadOnlyList<Finding> Findings);

/// <summary>A check: evaluates the scan context into findings.</summary>
public interface ICheck
{
    CheckResult Evaluate(ScanContext context);
}

public sealed record ExposureScore(int Score);

/// <summary>Attack-path summary of a scan.</summary>
public sealed record GraphSummary(int Tier0PathCount, int NhisWithPathToTier0);

/// <summary>The result of one scan.</summary>
public sealed record ScanResult
{
    public required string ScanId { get; init; }
    public required string SnapshotId { get; init; }
    /// <summary>The forest's DNS name, e.g. "corp.lab".</summary>
    public required string ForestDns { get; init; }
    public required DateTimeOffset AsOf { get; init; }
    /// <summary>Hashes of the configuration files the scan ran under, by name.</summary>
    public IReadOnlyDictionary<string, string> ConfigHashes { get; init; } = new Dictionary<string, string>();
    public IReadOnlyList<Finding> Findings { get; init; } = [];
    public ExposureScore Exposure { get; init; } = new(0);
    public GraphSummary? Graph { get; init; }
}
