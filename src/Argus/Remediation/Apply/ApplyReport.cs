namespace Argus.Remediation.Apply;

/// <summary>Knobs for apply (§19.3–19.5).</summary>
public sealed record ApplyOptions
{
    /// <summary>Default true: nothing is written to the directory.</summary>
    public bool DryRun { get; init; } = true;

    /// <summary>Confirm every item interactively.</summary>
    public bool ConfirmEach { get; init; }

    /// <summary>
    /// Carried as an apply knob; this record does not define how it is used.
    /// </summary>
    public bool Reapprove { get; init; }

    /// <summary>
    /// Carried as an apply knob; this record does not define how it is used.
    /// </summary>
    public bool Production { get; init; }

    /// <summary>Target domains, in addition to any `.lab` domain.</summary>
    public IReadOnlyList<string> AllowlistedDomains { get; init; } = Array.Empty<string>();

    /// <summary>When this flag file appears, in-flight worker is stopped.</summary>
    public string? AbortFlagPath { get; init; }

    /// <summary>Per-item time budget for convergence verification.</summary>
    public TimeSpan ConvergenceTimeout { get; init; } = TimeSpan.FromMinutes(5);
}

/// <summary>Per-item outcome recorded into the audit bundle.</summary>
public sealed record ItemOutcome(string ItemId, ItemResult Result, string Message);

/// <summary>Apply run result.</summary>
public sealed record ApplyReport(bool Refused, string? RefusalReason, IReadOnlyList<ItemOutcome> Items);
