namespace Argus.Remediation.Model;

/// <summary>Operator decision state of a plan item.</summary>
public enum PlanItemDecision
{
    /// <summary>The item is to be applied.</summary>
    Do,

    /// <summary>Remediable but held this pass.</summary>
    Hold,

    /// <summary>Declined by the operator.</summary>
    Decline
}
