/*
 * Applies an approved remediation plan to the directory one item at a time and reports an outcome
 * for each item. Apply checks the approval hash and the target allowlist for the whole plan, loads
 * a fresh scan context, then passes each enabled item to ApplyItem. ApplyItem re-derives the item
 * from live state and refuses it unless it matches the approved item and passes the interlocks.
 * Writes go through IDirectoryWriter, followed by a convergence wait and a re-run of the check.
 * Rollback undoes the writes if the finding persists or a write step fails, and the scan context
 * is reloaded after each applied item.
 */
using System.DirectoryServices.Protocols;
using Argus.Core.Checks;
using Argus.Core.Logging;
using Argus.Core.Model;
using Argus.Remediation.Guards;
using Argus.Remediation.Model;
using Argus.Remediation.Planning;
using Argus.Remediation.Templates;

namespace Argus.Remediation.Apply;

/// <summary>Outcome of one item's apply attempt.</summary>
public enum ItemResult
{
    /// <summary>Dry run: no change made.</summary>
    DryRun,

    /// <summary>Change published at the pinned DC and revalidation passed.</summary>
    Applied,

    /// <summary>Operator skipped (confirm declined) or item disabled in the plan.</summary>
    Skipped,

    /// <summary>Refused in the field: unbacked, stale preflight, or a failed interlock.</summary>
    Refused,

    /// <summary>Applied, then rolled back because revalidation no longer passed.</summary>
    RolledBack,

    /// <summary>Abort flag observed before the item was applied.</summary>
    Aborted
}

/// <summary>Source of operator confirmation.</summary>
public interface IConfirmer
{
    /// <summary>Simple confirmation; returns false on decline.</summary>
    bool Confirm(string prompt);

    /// <summary>Typed confirmation for irreversible changes.</summary>
    bool ConfirmIrreversible(string prompt, string expectedTyped);
}

/// <summary>Directory write surface. The apply engine touches the pinned DC only through this.</summary>
public interface IDirectoryWriter
{
    /// <summary>The pinned DC every write in the session goes to.</summary>
    string PinnedDc { get; }

    /// <summary>Apply one change at the pinned DC.</summary>
    void Apply(LdapChange change);

    /// <summary>Wait until the change is visible at the other DCs (convergence wait).</summary>
    bool WaitForConvergence(LdapChange change, TimeSpan timeout);
}

/// <summary>Source of fresh directory state.</summary>
public interface IFreshState
{
    /// <summary>Loads the current scan context.</summary>
    ScanContext Load();
}

/// <summary>Catalog of check implementations, for fresh re-evaluation of finding presence.</summary>
public interface ICheckCatalog
{
    /// <summary>Returns the check implementation for the id, or null.</summary>
    ICheck? Find(string checkId);
}

/// <summary>
/// Interactive apply engine. Per item: fresh recheck → unbacked refusal → stale-preflight check →
/// interlocks → operator confirmation → apply at the pinned DC → convergence wait →
/// revalidate → roll back on failure. Dry run runs the full guard and interlock pipeline and
/// writes nothing.
/// </summary>
public sealed class ApplyEngine
{
    /// <summary>
    /// Collaborators are held for the engine's lifetime; outcomes and the scan context are locals
    /// of Apply, so nothing carries over between Apply calls.
    /// </summary>
    private readonly IDirectoryWriter writer;
    private readonly IFreshState fresh;
    private readonly IConfirmer confirmer;
    private readonly ICheckCatalog checks;
    private readonly SafeLog log;
    private readonly TextWriter output;

    /// <summary>Initializes the engine with writer, fresh-state source, confirmer, catalog, log, and output.</summary>
    public ApplyEngine(
        IDirectoryWriter writer,
        IFreshState fresh,
        IConfirmer confirmer,
        ICheckCatalog checks,
        SafeLog log,
        TextWriter output)
    {
        this.writer = writer;
        this.fresh = fresh;
        this.confirmer = confirmer;
        this.checks = checks;
        this.log = log;
        this.output = output;
    }

    /// <summary>Checks approval and the target allowlist, then applies the enabled items in order.</summary>
    public ApplyReport Apply(PlanFile plan, ApplyOptions options)
    {
        ArgumentNullException.ThrowIfNull(plan);
        ArgumentNullException.ThrowIfNull(options);
        output.WriteLine("Target domain: " + plan.TargetDomain + " · pinned DC: " + writer.PinnedDc + (options.DryRun ? " · DRY RUN" : string.Empty));

        // Holds the single approval refusal, and null means the plan may proceed. A missing
        // approval and a hash mismatch each set it; Reapprove only turns the mismatch into a
        // warning that logs both hashes.
        string? refusal = null;
        if (plan.Approval is null)
        {
            refusal = "plan is not approved (adx plan approve <plan>)";
        }
        else
        {
            // The recomputed hash is compared ordinally with the one recorded at approval, and any
            // difference refuses the plan unless Reapprove is set.
            string hash = plan.ComputeContentHash();
            if (!string.Equals(hash, plan.Approval.ContentHash, StringComparison.Ordinal))
            {
                if (options.Reapprove)
                {
                    log.Warn("apply.reapprove-override", ("plan", plan.PlanId), ("approvedHash", plan.Approval.ContentHash), ("currentHash", hash));
                }
                else
                {
                    refusal = "plan content hash does not match the approval (edited after approval); re-approve or pass --reapprove";
                }
            }
        }

        if (refusal is not null)
        {
            // Outside dry run, an approval problem refuses the whole plan with no item outcomes.
            if (!options.DryRun)
            {
                return Refuse(refusal);
            }

            // Dry run previews the guard and interlock pipeline regardless of approval state, so
            // an operator can see exactly what apply would refuse and why.
            output.WriteLine("NOT APPROVED: " + refusal + ". This dry run changes nothing; apply will refuse this plan as it is.");
            log.Info("apply.dry-run-unapproved", ("plan", plan.PlanId));
        }

        // This check is not relaxed for dry runs: a domain outside the allowlist refuses the plan
        // unless Production is set.
        if (!TargetAllowlist.IsAllowed(plan.TargetDomain, options.AllowlistedDomains) && !options.Production)
        {
            return Refuse("domain " + plan.TargetDomain + " is outside the allowlist; --production is required (human decision)");
        }

        // One context serves the items until an item is actually applied; refused, skipped and
        // dry-run items leave it as loaded.
        ScanContext context = fresh.Load();
        List<ItemOutcome> outcomes = new List<ItemOutcome>();
        foreach (PlanItem item in plan.Items)
        {
            // The flag file is checked before each item. Once it exists, this item and every later
            // one are recorded as Aborted rather than breaking the loop, so the report still lists
            // every item.
            if (options.AbortFlagPath is not null && File.Exists(options.AbortFlagPath))
            {
                outcomes.Add(new ItemOutcome(item.ItemId, ItemResult.Aborted, "abort flag present; remaining items halted"));
                continue;
            }

            // Disabled items are recorded as Skipped without the per-item log entry below.
            if (!item.Enabled)
            {
                outcomes.Add(new ItemOutcome(item.ItemId, ItemResult.Skipped, "disabled in plan"));
                continue;
            }

            ItemOutcome outcome = ApplyItem(item, context, options);
            outcomes.Add(outcome);
            log.Info("apply.item", ("item", item.ItemId), ("result", outcome.Result.ToString()), ("message", outcome.Message));
            if (outcome.Result == ItemResult.Applied)
            {
                // Later items must be judged against the directory as this item left it, so the
                // context is reloaded only after a real write.
                context = fresh.Load();
            }
        }

        // False and null mark a run that was not refused as a whole, even if every item was
        // refused.
        return new ApplyReport(false, null, outcomes);
    }

    /// <summary>
    /// Returns at the first failing gate: check lookup, finding presence, template fit, stale
    /// preflight, interlocks, transport, dry run, confirmations. All of these gates come before the
    /// first write, so an outcome from them means nothing was written for the item.
    /// </summary>
    private ItemOutcome ApplyItem(PlanItem item, ScanContext context, ApplyOptions options)
    {
        ICheck? check = checks.Find(item.CheckId);
        if (check is null)
        {
            return new ItemOutcome(item.ItemId, ItemResult.Refused, "no check implementation for " + item.CheckId);
        }

        // The finding must still come out of the check on the fresh context, matched by id; a
        // finding gone since planning makes the item unbacked.
        Finding? finding = check.Evaluate(context).Findings.FirstOrDefault(f => f.FindingId == item.FindingId);
        if (finding is null)
        {
            return new ItemOutcome(item.ItemId, ItemResult.Refused, "unbacked: the finding is not present in fresh state (already fixed or stale plan)");
        }

        IRemediationTemplate? template = TemplateCatalog.All.FirstOrDefault(t => t.Name == item.Template);
        if (template is null || !template.CanRemediate(finding, context))
        {
            return new ItemOutcome(item.ItemId, ItemResult.Refused, "template not applicable on fresh state");
        }

        // Re-plans the item from fresh state; from here on the recomputed item, not the plan's
        // copy, drives interlocks, output and writes.
        PlanItem recomputed = Planner.ToItem(finding, template, context);
        if (!SameChanges(recomputed, item))
        {
            return new ItemOutcome(item.ItemId, ItemResult.Refused, "stale preflight: recomputed changes differ from the approved plan; re-plan");
        }

        IReadOnlyList<GuardViolation> violations = Interlocks.Check(recomputed, context);
        if (violations.Count > 0)
        {
            return new ItemOutcome(item.ItemId, ItemResult.Refused, "guard: " + string.Join("; ", violations.Select(v => v.Guard + " — " + v.Message)));
        }

        // Script items are never written by the engine. The script is printed after passing the
        // same guards, and the item ends as DryRun in a dry run or Skipped otherwise.
        if (recomputed.Transport == "EmittedScript")
        {
            output.WriteLine("---- " + item.ItemId + " " + item.Template + " (emitted script; run it yourself) ----");
            output.WriteLine(recomputed.Script);
            return new ItemOutcome(item.ItemId, options.DryRun ? ItemResult.DryRun : ItemResult.Skipped, "script emitted for operator execution");
        }

        // BlastRadius prints as n/a when the preflight has none, and invariant culture keeps the
        // number format independent of the machine locale.
        output.WriteLine("---- " + item.ItemId + " " + item.Template + " [" + item.Reversibility + "] BlastRadius " + (recomputed.Preflight.BlastRadius?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? "n/a") + " ----");
        foreach (LdapChange change in recomputed.Changes)
        {
            output.WriteLine(change.Describe());
        }

        // Dry run stops after printing the changes, before any confirmation prompt.
        if (options.DryRun)
        {
            return new ItemOutcome(item.ItemId, ItemResult.DryRun, "dry run: no changes made");
        }

        if (options.ConfirmEach && !confirmer.Confirm("Apply " + item.ItemId + "?"))
        {
            return new ItemOutcome(item.ItemId, ItemResult.Skipped, "declined by operator");
        }

        // Irreversible items always need typed confirmation, even without ConfirmEach. For a
        // target of CN=Svc1,OU=Ops,DC=corp, the operator must type Svc1.
        if (recomputed.Reversibility == "Irreversible" && !confirmer.ConfirmIrreversible("IRREVERSIBLE: type the target name to continue", NameOf(recomputed.TargetDn)))
        {
            return new ItemOutcome(item.ItemId, ItemResult.Skipped, "IRREVERSIBLE confirmation not given");
        }

        // Holds only changes the writer accepted, so a rollback never inverts a write that did not
        // happen.
        List<LdapChange> applied = new List<LdapChange>();
        try
        {
            foreach (LdapChange change in recomputed.Changes)
            {
                // Checked between writes too, so an abort mid-item stops further writes and the
                // catch undoes the ones already made.
                if (options.AbortFlagPath is not null && File.Exists(options.AbortFlagPath))
                {
                    throw new OperationCanceledException("abort flag");
                }

                writer.Apply(change);
                applied.Add(change);
                // The change is recorded before the convergence wait, so a timeout still rolls it
                // back.
                if (!writer.WaitForConvergence(change, options.ConvergenceTimeout))
                {
                    throw new TimeoutException("replication did not converge for " + change.Attribute);
                }
            }

            ScanContext after = fresh.Load();
            // Revalidation re-runs the same check on a reloaded context; success means the finding
            // id is gone, not that each written value is present.
            bool stillPresent = check.Evaluate(after).Findings.Any(f => f.FindingId == item.FindingId);
            if (stillPresent)
            {
                // Applied is emptied before rolling back. If Rollback throws one of the caught
                // types, the catch then finds nothing left and does not invert the same changes
                // twice.
                List<LdapChange> toUndo = new List<LdapChange>(applied);
                applied.Clear();
                Rollback(toUndo);
                return new ItemOutcome(item.ItemId, ItemResult.RolledBack, "validation failed: finding persists after apply; rolled back");
            }

            return new ItemOutcome(item.ItemId, ItemResult.Applied, "applied and validated");
        }
        catch (Exception ex) when (ex is OperationCanceledException or TimeoutException or InvalidOperationException or DirectoryException)
        {
            // Undoes whatever was written before the failure; when the first write fails the list
            // is empty and nothing is sent.
            Rollback(applied);
            // Only the listed exception types become an outcome: an abort gives Aborted, and every
            // other caught type gives RolledBack.
            return new ItemOutcome(item.ItemId, ex is OperationCanceledException ? ItemResult.Aborted : ItemResult.RolledBack, ex.GetType().Name + ": " + ex.Message + " — in-flight item rolled back");
        }
    }

    /// <summary>
    /// Inverts changes in reverse order so the last write is undone first. Add becomes Delete of
    /// the added values, and Delete of member re-adds the before-values. Every other change,
    /// including Delete of other attributes, becomes Replace with the before-values.
    /// </summary>
    private void Rollback(List<LdapChange> applied)
    {
        foreach (LdapChange change in applied.AsEnumerable().Reverse())
        {
            LdapChange inverse = change.Operation switch
            {
                ChangeOperation.Add => change with { Operation = ChangeOperation.Delete, BeforeValues = change.Values },
                ChangeOperation.Delete when string.Equals(change.Attribute, "member", StringComparison.OrdinalIgnoreCase) => change with { Operation = ChangeOperation.Add, Values = change.BeforeValues },
                _ => change with { Operation = ChangeOperation.Replace, Values = change.BeforeValues, BeforeValues = change.Values }
            };
            // An empty Replace is sent as a value-less Delete. For example, Replace description
            // from [] to [new] inverts to Replace [], which becomes a whole-attribute Delete.
            if (inverse.Values.Count == 0 && inverse.Operation == ChangeOperation.Replace)
            {
                inverse = inverse with { Operation = ChangeOperation.Delete };
            }

            // A value carrying the <redacted> marker cannot be written back, so that change is
            // logged as impossible and the loop continues with the remaining changes.
            if (inverse.Values.Contains("<redacted>"))
            {
                log.Error("apply.rollback-impossible", ("dn", change.Dn), ("attribute", change.Attribute));
                continue;
            }

            writer.Apply(inverse);
            log.Warn("apply.rolled-back", ("dn", change.Dn), ("attribute", change.Attribute));
        }
    }

    /// <summary>
    /// Compares position by position: counts must match, and each pair must agree on DN, attribute,
    /// operation and both value lists in order. The scripts must then be ordinally equal. Value
    /// order matters, so [a,b] against [b,a] counts as different and the item is refused as stale.
    /// </summary>
    private static bool SameChanges(PlanItem a, PlanItem b)
    {
        if (a.Changes.Count == b.Changes.Count
            && a.Changes.Zip(b.Changes).All(p =>
                p.First.Dn == p.Second.Dn
                && p.First.Attribute == p.Second.Attribute
                && p.First.Operation == p.Second.Operation
                && p.First.Values.SequenceEqual(p.Second.Values)
                && p.First.BeforeValues.SequenceEqual(p.Second.BeforeValues)))
        {
            return string.Equals(a.Script, b.Script, StringComparison.Ordinal);
        }

        return false;
    }

    // CN=x,... -> x.
    private static string NameOf(string dn)
    {
        // Takes the text before the first comma, then the text after its first '='.
        // CN=Svc1,OU=Ops,DC=corp gives Svc1, and a part with no '=' is returned whole.
        int comma = dn.IndexOf(',', StringComparison.Ordinal);
        string first = comma < 0 ? dn : dn[..comma];
        int eq = first.IndexOf('=', StringComparison.Ordinal);
        return eq < 0 ? first : first[(eq + 1)..];
    }

    /// <summary>
    /// A whole-plan refusal carries the reason and an empty outcome list.
    /// </summary>
    private static ApplyReport Refuse(string reason) =>
        new ApplyReport(true, reason, Array.Empty<ItemOutcome>());
}
