using Argus.Core.Checks;
using Argus.Core.Identity;
using Argus.Core.Model;

namespace Argus.Remediation.Model;

/// <summary>Reversibility class of a template.</summary>
public enum Reversibility
{
    /// <summary>Cleanly invertible with captured before-values.</summary>
    Reversible,

    /// <summary>Cannot be undone after the fact.</summary>
    Irreversible
}

/// <summary>Remediation transport: direct LDAP write or operator-run emitted script.</summary>
public enum Transport
{
    /// <summary>Direct LDAP modification at the pinned DC.</summary>
    Ldap,

    /// <summary>Emitted script for operator execution. Not auto-applied.</summary>
    EmittedScript
}

/// <summary>
/// A bounded, pre-approved remediation. <see cref="Changes"/> enumerates every intended write and
/// <see cref="Preflight"/> is the impact report.
/// </summary>
public interface IRemediationTemplate
{
    /// <summary>Template id written into the plan.</summary>
    string Name { get; }

    /// <summary>Check ids this template can remediate.</summary>
    IReadOnlyList<string> CheckIds { get; }

    /// <summary>Identity kinds the template applies to.</summary>
    IReadOnlyList<IdentityKind> AppliesTo { get; }

    /// <summary>Reversibility class.</summary>
    Reversibility Reversibility { get; }

    /// <summary>Write transport.</summary>
    Transport Transport { get; }

    /// <summary>Ordered stage tags the template feeds.</summary>
    IReadOnlyList<string> Stages { get; }

    /// <summary>True when the template can remediate the finding in the given context.</summary>
    bool CanRemediate(Finding finding, ScanContext context);

    /// <summary>Impact report for the finding.</summary>
    ImpactAnalysis Preflight(Finding finding, ScanContext context);

    /// <summary>Every intended write, fully enumerated. Empty for emitted-script templates.</summary>
    IReadOnlyList<LdapChange> Changes(Finding finding, ScanContext context);

    /// <summary>Copy-pasteable script for emitted-script templates; null for LDAP templates.</summary>
    string? Script(Finding finding, ScanContext context);

    /// <summary>Rollback notes for the plan file.</summary>
    string Rollback(Finding finding, ScanContext context);
}
