using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Argus.Remediation.Model;

/// <summary>
/// One generated remediation, recorded in the plan for operator <b>review</b> (J3 / 5.4). Schema 2
/// records deserialize with an omitted <c>decision</c> member as <see cref="PlanItemDecision.Do"/>.
/// The explicit v1 <c>enabled</c> member remains accepted: <c>enabled=false</c> reads Hold.
/// <para>
/// <see cref="PlanItemDecision.Decline"/> is the accepted-risk state: Execute and Undo skip
/// declined items.
/// </para>
/// </summary>
public sealed class PlanItem
{
    /// <summary>Ceiling on the length of <see cref="DecisionReason"/>.</summary>
    public const int MaxDecisionReasonLength = 500;

    /// <summary>
    /// This flag is set only while the legacy member is read, and Normalise consumes it. It is
    /// neither serialized nor included in the content hash.
    /// </summary>
    private bool switchedOff;

    /// <summary>Whether Execute and Undo will perform this item. The accepted-risk preset creates it switched off; the operator turns it back on in the review.</summary>
    [JsonIgnore]
    public bool Enabled => Decision is PlanItemDecision.Do;

    public required string ItemId { get; init; }
    public required string CheckId { get; init; }
    public required string FindingId { get; init; }
    public required string ObjectGuid { get; init; }
    public required string TargetDn { get; init; }
    /// <summary>Back-compatible enum member on a supported plan schema 2 (schemaVersion remains "2").</summary>
    public PlanItemDecision Decision { get; set; }

    /// <summary>
    /// Supported plan schema 2 field (schemaVersion remains "2"): the reason recorded with the
    /// decision, such as an accepted risk's rationale.
    /// </summary>
    public string? DecisionReason { get; set; }

    /// <summary>The producer's identity-kind classification; copied into the ledger at write time so the report reads it.</summary>
    public string? SubjectIdentityKind { get; init; }
    public required string Template { get; init; }
    public required string Transport { get; init; }
    public required string Reversibility { get; init; }
    public IReadOnlyList<string> Stages { get; init; } = Array.Empty<string>();
    public IReadOnlyList<LdapChange> Changes { get; init; } = Array.Empty<LdapChange>();
    public string Script { get; init; } = string.Empty;
    public required ImpactAnalysis Preflight { get; init; }
    public required string Rollback { get; init; }

    /// <summary>
    /// Schema-1 member name (<c>enabled</c>), read only: an explicit <c>false</c> marks the item
    /// switched off until <see cref="Normalise"/>; it is never written back.
    /// </summary>
    [JsonInclude]
    [JsonPropertyName("enabled")]
    internal bool? EnabledV1
    {
        // Always returning null, together with WhenWritingNull, keeps "enabled" out of every
        // written plan and out of the content-hash input.
        get => null;
        // Only an explicit false switches the item off. A true or a JSON null clears the flag, so
        // if the member appears twice, the last occurrence wins.
        set => switchedOff = value == false;
    }

    /// <summary>
    /// Plan-file schema-1 migration at load: a decision that is not a defined value throws, and a
    /// v1 <c>enabled: false</c> on an item whose decision reads Do becomes Hold once.
    /// </summary>
    internal void Normalise()
    {
        // Defensive schema backstop: an undefined decision value throws here.
        if (!Enum.IsDefined(Decision))
            throw new InvalidDataException(
                $"Plan item {ItemId} has a decision that is not Do, Hold or Decline.");
        // Accepted v1 disable: Hold (never Do).
        if (switchedOff && Decision == PlanItemDecision.Do)
            Decision = PlanItemDecision.Hold;
        // Clearing the flag makes a second Normalise a no-op, so a Hold set by the operator after
        // load is never re-derived.
        switchedOff = false; // one-shot, never round-tripped
    }
}

/// <summary>Stamped when the operator accepts a reviewed plan (content hash binds approval to digest).</summary>
public sealed class PlanApproval
{
    public required string ApprovedBy { get; init; }
    public required string ApprovedAt { get; init; }
    public required string ContentHash { get; init; }
    /// <summary>True when this changed plan's digest replaced a prior approval during re-approval, so the audit keeps the record of a live plan having its risk switches flipped.</summary>
    public bool Reapproved { get; init; }
}

/// <summary>
/// The plan file (output 3) — deterministic, reviewable, the import point of v3. <see cref="SchemaVersion"/>
/// is written as <c>"2"</c>; <c>items[].stages</c> is the supported stage list.
/// Plan-file decode boundary:
/// <para>
/// Schema 2 adds per-item <c>decision</c> and optional <c>decisionReason</c>. Schema 1 payloads are
/// re-stamped as the current schema at load; an unknown tag throws. <c>enabled:false</c> migrates to
/// Hold once at load (Decline untouched), guarded by Normalise.
/// </para>
/// </summary>
public sealed class PlanFile
{
    /// <summary>
    /// This is also the value that ComputeContentHash serializes, so hashes are only comparable
    /// between plans that carry the same SchemaVersion.
    /// </summary>
    public const string CurrentSchemaVersion = "2";
    private const string SchemaVersion1 = "1";

    /// <summary>
    /// Defaults to <c>"2"</c>: the writer always emits the current schema. Plan <b>readers</b>
    /// additionally accept schema <c>"1"</c>.
    /// </summary>
    public string SchemaVersion { get; init; } = CurrentSchemaVersion;

    /// <summary>
    /// These members are required. With System.Text.Json, a plan that omits one fails to
    /// deserialize with a JsonException rather than loading with nulls.
    /// </summary>
    public required string PlanId { get; init; }
    public required string SourceScanId { get; init; }
    public required string SourceSnapshotId { get; init; }
    public required string SourceSnapshotSha256 { get; init; }
    public required string TargetDomain { get; init; }
    public required string CreatedAt { get; init; }
    public required IReadOnlyDictionary<string, string> ConfigHashes { get; init; }
    public required IReadOnlyList<PlanItem> Items { get; init; }

    /// <summary>Canonical form: sorted keys, no approval stamp — the digest the approver signs.</summary>
    public string ComputeContentHash()
    {
        // The hash input is a copy whose ConfigHashes are sorted by ordinal key and whose Approval
        // is null; WhenWritingNull then drops the null approval entirely. Items keep their stored
        // order, and CreatedAt is included even though the PlanId leaves it out.
        var canonical = JsonSerializer.Serialize(
            new PlanFile
            {
                SchemaVersion = SchemaVersion,
                PlanId = PlanId,
                SourceScanId = SourceScanId,
                SourceSnapshotId = SourceSnapshotId,
                SourceSnapshotSha256 = SourceSnapshotSha256,
                TargetDomain = TargetDomain,
                CreatedAt = CreatedAt,
                ConfigHashes = new SortedDictionary<string, string>(ConfigHashes.ToDictionary(k => k.Key, k => k.Value), StringComparer.Ordinal),
                Items = Items,
                Approval = null,
            },
            Options).ReplaceLineEndings("\n");
        // Line endings are normalised to "\n" before UTF-8 encoding, so the same plan hashes
        // identically on Windows and Unix. The result is 64 lowercase hex characters.
        return Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(canonical)));
    }

    public PlanApproval? Approval { get; set; }

    /// <summary>
    /// Serialize and ComputeContentHash share the same options, so a member renamed or ignored on
    /// the wire is renamed or ignored in the digest as well.
    /// </summary>
    public string Serialize() => JsonSerializer.Serialize(this, Options);

    /// <summary>
    /// Reads a plan file, accepting schema <c>"2"</c> and legacy <c>"1"</c>. An unknown schemaVersion throws
    /// InvalidDataException before any item is normalised. A missing items list or a null item throws; every
    /// item is normalised (an undefined decision throws, a v1 disable becomes Hold). A schema-1 plan is
    /// returned as a current-schema plan with the same content.
    /// </summary>
    public static PlanFile Parse(string json)
    {
        // The JSON literal "null" deserializes to null and is reported as an empty plan. Malformed
        // JSON surfaces as a JsonException, not an InvalidDataException.
        var plan = JsonSerializer.Deserialize<PlanFile>(json, Options) ?? throw new InvalidDataException("Empty plan.");
        // The schema check runs before any item is touched, so an unknown tag never reaches
        // Normalise.
        if (plan.SchemaVersion is not (CurrentSchemaVersion or SchemaVersion1))
            throw new InvalidDataException($"Unsupported plan schemaVersion; this build reads \"{SchemaVersion1}\" and \"{CurrentSchemaVersion}\".");
        foreach (var item in plan.Items ?? throw new InvalidDataException("The plan has no items list."))
            (item ?? throw new InvalidDataException("A plan item is null.")).Normalise();
        // The rebuilt plan leaves SchemaVersion at its default of "2". Every other member,
        // including the prior Approval and the already-normalised items, is carried over
        // unchanged.
        return plan.SchemaVersion == CurrentSchemaVersion
            ? plan
            : new PlanFile
            {
                PlanId = plan.PlanId,
                SourceScanId = plan.SourceScanId,
                SourceSnapshotId = plan.SourceSnapshotId,
                SourceSnapshotSha256 = plan.SourceSnapshotSha256,
                TargetDomain = plan.TargetDomain,
                CreatedAt = plan.CreatedAt,
                ConfigHashes = plan.ConfigHashes,
                Items = plan.Items,
                Approval = plan.Approval,
            };
    }

    /// <summary>
    /// File.ReadAllText detects a BOM and otherwise reads UTF-8. An I/O failure propagates to the
    /// caller as is.
    /// </summary>
    public static PlanFile Load(string path) => Parse(File.ReadAllText(path));

    /// <summary>
    /// WriteAllText replaces any existing file at the path and writes UTF-8 without a BOM.
    /// </summary>
    public void Save(string path) => File.WriteAllText(path, Serialize());

    /// <summary>
    /// The plan's own wire options: camelCase member names, indented, null members omitted.
    /// JsonStringEnumConverter makes the decision field self-describing on disk.
    /// </summary>
    private static readonly JsonSerializerOptions Options = new()
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        WriteIndented = true,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Converters = { new JsonStringEnumConverter() },
    };
}
