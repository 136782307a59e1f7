namespace Argus.Remediation.Guards;

/// <summary>
/// Explicit target-domain allowlist for apply (§19.5). `.lab` domains and explicitly
/// allowlisted domains only; apply to any other domain is refused.
/// </summary>
public static class TargetAllowlist
{
    /// <summary>True when `domain` may be changed: `.lab` or explicitly allowlisted.</summary>
    public static bool IsAllowed(string domain, IEnumerable<string> allowlisted) =>
        domain.EndsWith(".lab", StringComparison.OrdinalIgnoreCase) ||
        string.Equals(domain, "lab.local", StringComparison.OrdinalIgnoreCase) ||
        allowlisted.Any(d => string.Equals(d, domain, StringComparison.OrdinalIgnoreCase));
}
