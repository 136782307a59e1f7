namespace Argus.Remediation.Model;

/// <summary>Whether an impact input could be read.</summary>
public enum ImpactState
{
    /// <summary>The input was read.</summary>
    Known,

    /// <summary>The input could not be read.</summary>
    Unknown
}
