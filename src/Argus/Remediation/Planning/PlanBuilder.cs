using Argus.Remediation.Model;

namespace Argus.Remediation.Planning;

/// <summary>
/// A finding that produced no plan item, with the plain reason.
/// </summary>
public sealed record SkippedFinding(string FindingId, string? CheckId, string Reason);

// PlanBuildResult stands in Planner.cs (the fuller copy); this file's repeat of it was dropped.
