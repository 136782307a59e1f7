namespace Argus.Core.Acceptance;

/// <summary>State of an accepted-risk ledger entry at resolution time.</summary>
public enum AcceptanceState
{
    /// <summary>Accepted and in force.</summary>
    Active,

    /// <summary>Past its review date: no longer silences the finding.</summary>
    Expired,
}

/// <summary>An accepted risk as recorded: the check it covers and the operator's rationale.</summary>
public sealed record AcceptanceEntry(string CheckId, string Reason);

/// <summary>A ledger entry resolved for one finding.</summary>
public sealed record ResolvedAcceptance(AcceptanceState State, AcceptanceEntry Entry);
