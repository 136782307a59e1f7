using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Argus.Core.Acceptance;
using Argus.Core.Checks;
using Argus.Core.Identity;
using Argus.Core.Model;
using Argus.Remediation.Guards;
using Argus.Remediation.Model;
using Argus.Remediation.Templates;

namespace Argus.Remediation.Planning;

/// <summary>Result of building a plan: items plus the findings that yielded nothing (with reasons).</summary>
public sealed record PlanBuildResult(PlanFile Plan, IReadOnlyList<SkippedFinding> Skipped)
{
    /// <summary>
    /// Accepted risks the preset switched to Decline in THIS build. Undo and Execute
    /// skip Declined items; without this count the report shows "0 remediable changes" next to
    /// accepted-risk findings, reading like a break. Zero when no preset switched.
    /// </summary>
    public int PresetDeclined { get; set; }
}

/// <summary>Builds a deterministic, sorted plan from a finding set.</summary>
public static class Planner
{
    /// <param name="acceptedRisks">
    /// Valid accepted risks by finding id, from the same resolver every read surface uses.
    /// A finding with an active, matching-check entry is created switched off (the preset): it still
    /// appears in the plan — the acceptance and its rationale stay visible — but Execute and Undo
    /// skip it. CheckId equality is re-verified here so a stale snapshot cannot silence a different
    /// check. Null or empty: no item switched off.
    /// </param>
    public static PlanBuildResult Build(
        ScanResult scan,
        ScanContext context,
        string snapshotSha256,
        DateTimeOffset createdAt,
        Func<Finding, bool>? filter = null,
        IReadOnlyDictionary<string, ResolvedAcceptance>? acceptedRisks = null)
    {
        ArgumentNullException.ThrowIfNull(scan);
        ArgumentNullException.ThrowIfNull(context);

        var items = new List<PlanItem>();
        var skipped = new List<SkippedFinding>();
        var presetDeclined = 0;

        // Findings are ordered by CheckId, then FindingId, using ordinal comparison, so the plan's
        // item order does not depend on culture or on the scan's enumeration order. The PlanId
        // below hashes item ids in this order.
        foreach (var finding in scan.Findings.Where(f => filter?.Invoke(f) ?? true).OrderBy(f => f.CheckId, StringComparer.Ordinal).ThenBy(f => f.FindingId, StringComparer.Ordinal))
        {
            // The subject may be missing from the index. In that case target is null and the
            // krbtgt exclusion cannot apply, so the finding goes on to template selection.
            var target = context.Index.ByGuid(finding.Subject.ObjectGuid);
            if (target is not null && context.KindOf(target) is IdentityKind.Krbtgt)
            {
                skipped.Add(new(finding.FindingId, finding.CheckId, "krbtgt excluded — use `adx krbtgt-reset` (guided double reset)"));
                continue;
            }
            // The catalog's order decides the result: the first template for the check whose
            // CanRemediate accepts this finding wins, and later matches are never tried.
            var template = TemplateCatalog.For(finding.CheckId).FirstOrDefault(t => t.CanRemediate(finding, context));
            if (template is null)
            {
                skipped.Add(new(finding.FindingId, finding.CheckId, "guidance only (no template for this finding)"));
                continue;
            }
            var item = ToItem(finding, template, context);
            // A template that yields neither LDAP changes nor a script produces no item. An item
            // with only a script, or only changes, is kept.
            if (item.Changes.Count == 0 && string.IsNullOrEmpty(item.Script))
            {
                skipped.Add(new(finding.FindingId, finding.CheckId, "nothing to change"));
                continue;
            }
            // The interlock "no master switch strong enough to override a guard", realised at
            // BUILD time: construction goes through the same one guard, so Execute has no second
            // path to a guarded write. A guarded item is a skip with its reason, exactly like
            // krbtgt and guidance-only findings above.
            var violations = Interlocks.Check(item, context);
            // The guard runs after the template has produced the changes, so it checks exactly
            // what Execute would write. Any violation skips the whole item, not only the offending
            // change.
            if (violations.Count > 0)
            {
                skipped.Add(new(finding.FindingId, finding.CheckId,
                    "guard: " + string.Join("; ", violations.Select(v => v.Guard))));
                continue;
            }
            // A finding that carries an active acceptance for the same check is switched
            // off by Decline. A re-found id whose acceptance is no longer active does not switch
            // off, so the item then comes back for review.
            if (acceptedRisks is not null
                && acceptedRisks.TryGetValue(finding.FindingId, out var acceptance)
                && acceptance.State is AcceptanceState.Active
                && string.Equals(acceptance.Entry.CheckId, finding.CheckId, StringComparison.Ordinal))
            {
                // A declined item stays in Items, so its id still feeds the PlanId and the content
                // hash. Switching an item between Do and Decline therefore changes the content
                // hash but not the PlanId.
                item.Decision = PlanItemDecision.Decline;
                // The accepted reason travels with the item, flattened to one line and clipped to
                // PlanItem.MaxDecisionReasonLength.
                item.DecisionReason = OneLine(acceptance.Entry.Reason);
                // This counts only presets applied in this build. Decline decisions read back from
                // an existing plan are not counted.
                presetDeclined++;
            }
            items.Add(item);
        }

        // PlanId is a CONTENT digest of the source scan id and the item ids: the same plan has the
        // same id across machines. The generation timestamp is not hashed, so restamping createdAt
        // cannot claim the id of other content; the timestamp only governs freshness.
        var plan = new PlanFile
        {
            PlanId = "plan-" + Convert.ToHexStringLower(SHA256.HashData(
                Encoding.UTF8.GetBytes(scan.ScanId
                    + string.Join('|', items.Select(i => i.ItemId))))).Substring(0, 16),
            SourceScanId = scan.ScanId,
            SourceSnapshotId = scan.SnapshotId,
            SourceSnapshotSha256 = snapshotSha256,
            // Domain.ToString() is the declared ldap://'-scheme URL, so the bound plan carried a
            // URL as its "target domain": a valid plan still could not run (defect 4). The form the
            // whole tool keys identities to ("SCOPE.LAB") is ForestDns. The scan's forest identity
            // is that same value on a healthy scan; using it here gets it right too when
            // --rootdse-fallback swapped in the DC's own partition.
            TargetDomain = scan.ForestDns,
            CreatedAt = createdAt.ToString("o", CultureInfo.InvariantCulture),
            ConfigHashes = scan.ConfigHashes,
            Items = items,
        };
        // PresetDeclined is set outside the record constructor, so callers that build a
        // PlanBuildResult themselves get zero.
        return new PlanBuildResult(plan, skipped)
        {
            PresetDeclined = presetDeclined,
        };
    }

    /// <summary>
    /// Reduces an accepted reason to one line: every control character becomes a space, the result
    /// is trimmed and clipped to PlanItem.MaxDecisionReasonLength.
    /// </summary>
    private static string OneLine(string reason)
    {
        // Control characters include CR, LF and TAB, so a multi-line rationale becomes
        // space-separated text. Interior runs of spaces are kept; only the ends are trimmed.
        var line = new string(reason.Select(c => char.IsControl(c) ? ' ' : c).ToArray()).Trim();
        return line.Length <= PlanItem.MaxDecisionReasonLength
            ? line
            : line.Substring(0, PlanItem.MaxDecisionReasonLength);
    }

    /// <summary>Materialises one template against one finding into an auditable, guard-checked plan item.</summary>
    public static PlanItem ToItem(Finding finding, IRemediationTemplate template, ScanContext context)
    {
        ArgumentNullException.ThrowIfNull(finding);
        ArgumentNullException.ThrowIfNull(template);
        // ItemId takes the first 16 characters of FindingId. A FindingId shorter than 16
        // characters throws ArgumentOutOfRangeException, and two findings that share a
        // 16-character prefix get the same ItemId.
        return new PlanItem
        {
            ItemId = "item-" + finding.FindingId[..16],
            CheckId = finding.CheckId,
            FindingId = finding.FindingId,
            ObjectGuid = finding.Subject.ObjectGuid,
            TargetDn = finding.Subject.Dn.Value,
            Template = template.Name,
            Transport = template.Transport.ToString(),
            Reversibility = template.Reversibility.ToString(),
            Stages = template.Stages,
            Changes = template.Changes(finding, context),
            // LDAP templates return no script; the item keeps its empty default so guards and the
            // stale-preflight comparison read the same value as a plan loaded from disk.
            Script = template.Script(finding, context) ?? string.Empty,
            Preflight = template.Preflight(finding, context),
            Rollback = template.Rollback(finding, context),
            SubjectIdentityKind = finding.SubjectIdentityKind.ToString(),
        };
    }

    /// <summary>
    /// Stamps a content approval onto a plan (replaces any prior approval — the t17 semantics).
    /// </summary>
    public static void Approve(PlanFile plan, string approver, DateTimeOffset at, bool reapprove = false)
    {
        ArgumentNullException.ThrowIfNull(plan);
        // The hash is taken at approval time, and the approval itself is excluded from it. Any
        // later change to a hashed member, such as an item's Decision or DecisionReason, makes a
        // recomputed hash differ from ContentHash.
        plan.Approval = new PlanApproval
        {
            ApprovedBy = approver,
            ApprovedAt = at.ToString("o", CultureInfo.InvariantCulture),
            ContentHash = plan.ComputeContentHash(),
            Reapproved = reapprove,
        };
    }
}
