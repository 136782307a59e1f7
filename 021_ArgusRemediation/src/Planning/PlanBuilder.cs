using Argus.Remediation.Model;

namespace Argus.Remediation.Planning;

/// <summary>
/// A finding that produced no plan item, with the plain reason.
/// </summary>
public sealed record SkippedFinding(string FindingId, string? CheckId, string Reason);

/// <summary>
/// The built plan, the findings that were skipped, and how many risk-ledger presets were declined.
/// </summary>
public sealed record PlanBuildResult(PlanFile Plan, IReadOnlyList<SkippedFinding> Skipped)
{
    /// <summary>
    /// Defaults to 0 when the builder does not set it, so a zero count cannot tell "none declined"
    /// apart from "not counted".
    /// </summary>
    public int PresetDeclined { get; init; }
}
