namespace Argus.Remediation.Model;

/// <summary>Stable remediation-plan-generation impact state (5.7 producer; F1-code enum producing F1 values).</summary>
public enum ImpactState
{
    /// <summary>The template's stable statement is complete for its bounds.</summary>
    Complete,

    /// <summary>The template's stable statement is partial for its bounds.</summary>
    Partial,

    /// <summary>Impact unavailable (LookupError, unavailable boundary, ...).</summary>
    Unavailable,

    /// <summary>Nothing to assess (effective zero current members).</summary>
    NotApplicable,

    /// <summary>The input was read (joined from the Model/ImpactState.cs copy).</summary>
    Known,

    /// <summary>The input could not be read (joined from the Model/ImpactState.cs copy).</summary>
    Unknown,
}

/// <summary>
/// Impact analysis (5.4: decide from this before deciding). State is the producer's closed
/// ImpactState enum; Details and BlastRadius are optional and may be null.
/// </summary>
public sealed record ImpactAnalysis(
    ImpactState State,
    string? Summary,
    string? EvidenceLog,
    string? RightNeeded,
    string? UnknownFallback,
    IReadOnlyList<string>? Details,
    int? BlastRadius = null);

/// <summary>How an <see cref="LdapChange"/> mutates its attribute.</summary>
public enum ChangeOperation
{
    /// <summary>
    /// The member names matter: Describe lowercases them to form the LDIF operation keyword (add,
    /// replace, delete). Renaming a member changes the rendered record.
    /// </summary>
    Add,
    Replace,
    Delete,
}

/// <summary>
/// One LDIF change record in a plan item — the reviewable "these attribute changes" list. <see cref="Describe()"/>
/// renders the LDIF modify record.
/// </summary>
public sealed record LdapChange(
    string Dn,
    string Attribute,
    ChangeOperation Operation,
    IReadOnlyList<string> Values,
    IReadOnlyList<string> BeforeValues,
    bool BinarySd = false)
{
    /// <summary>
    /// Canonical local-rendering LDIF modify record: the dn, the change type, the operation on the
    /// attribute, one line per value, closed by "-".
    /// </summary>
    public string Describe()
    {
        // Only Values are rendered; BeforeValues and BinarySd do not appear. With an empty Values
        // list, the record is just the dn, changetype and operation lines followed by "-". Values
        // are written verbatim, with no base64 encoding.
        return $"dn: {Dn}\nchangetype: modify\n{Operation.ToString().ToLowerInvariant()}: {Attribute}\n" +
               string.Join(string.Empty, Values.Select(v => $"{Attribute}: {v}\n")) + "-";
    }
}
