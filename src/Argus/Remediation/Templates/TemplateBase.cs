/*
 * Supplies the defaults that remediation templates inherit: eligibility by check id and identity
 * kind, the standard LDAP stages, no script, and a rollback built by inverting whatever Changes
 * returns. Subclasses override Preflight and usually Changes. Rollback calls Changes again with
 * the same finding and context, so both calls must produce the same records. LastUse builds the
 * preflight for account changes from the snapshot's lastLogonTimestamp and its logon evidence.
 */
using System.Globalization;
using Argus.Core.Checks;
using Argus.Core.Identity;
using Argus.Core.Model;
using Argus.Core.Snapshots;
using Argus.Remediation.Guards;
using Argus.Remediation.Model;

namespace Argus.Remediation.Templates;

/// <summary>
/// Defaults shared by the templates: a reversible LDAP write on the finding's subject, offered when
/// the check id is registered, the subject resolves and its identity kind is in <see cref="AppliesTo"/>.
/// </summary>
public abstract class TemplateBase : IRemediationTemplate
{
    public abstract string Name { get; }
    public abstract IReadOnlyList<string> CheckIds { get; }

    /// <summary>Empty: any identity kind.</summary>
    public virtual IReadOnlyList<IdentityKind> AppliesTo => [];
    public virtual Reversibility Reversibility => Reversibility.Reversible;
    public virtual Transport Transport => Transport.Ldap;
    public virtual IReadOnlyList<string> Stages => ["capture prior values", "write at the pinned DC", "validate (check re-run on the object)"];

    public virtual bool CanRemediate(Finding finding, ScanContext context)
    {
        // The finding's check id must appear in CheckIds under the list's default string equality,
        // so case must match exactly.
        if (!CheckIds.Contains(finding.CheckId))
        {
            return false;
        }
        var target = Sd.Target(context, finding);
        // A null target is refused before KindOf sees it; an empty AppliesTo accepts every kind.
        return target is not null && (AppliesTo.Count == 0 || AppliesTo.Contains(context.KindOf(target)));
    }

    public abstract ImpactAnalysis Preflight(Finding finding, ScanContext context);

    public virtual IReadOnlyList<LdapChange> Changes(Finding finding, ScanContext context) => [];

    public virtual string? Script(Finding finding, ScanContext context) => null;

    /// <summary>LDAP templates: the inverse records that restore the captured before-values, newest first.</summary>
    public virtual string Rollback(Finding finding, ScanContext context)
    {
        // Changes are reversed so the latest change is undone first. An Add becomes a Delete of
        // the same values, and a member Delete adds the captured members back. Any other change
        // replaces the before-values back in, or deletes the attribute when none were captured.
        // For example, a userAccountControl Replace to 514 with before [512] becomes a Replace
        // with [512].
        var inverse = Changes(finding, context).Reverse().Select(c => (c.Operation switch
        {
            ChangeOperation.Add => c with { Operation = ChangeOperation.Delete },
            ChangeOperation.Delete when string.Equals(c.Attribute, "member", StringComparison.OrdinalIgnoreCase) => c with { Operation = ChangeOperation.Add, Values = c.BeforeValues },
            _ when c.BeforeValues.Count == 0 => c with { Operation = ChangeOperation.Delete, Values = [] },
            _ => c with { Operation = ChangeOperation.Replace, Values = c.BeforeValues },
        }).Describe());
        var text = string.Join("\n", inverse);
        // Irreversible templates still emit the inverse records, behind a warning line.
        return Reversibility == Reversibility.Irreversible
            ? "IRREVERSIBLE: the directory cannot fully restore this state; the records below put the captured values back where possible.\n" + text
            : text;
    }

    /// <summary>
    /// Last-use impact of changing an account: lastLogonTimestamp plus the collected logon events
    /// (Known only when the security-log collector ran), the given details and the blast radius.
    /// </summary>
    protected ImpactAnalysis LastUse(ScanContext context, DirectoryObject target, string summary, params string[] details)
    {
        var lines = new List<string>();
        // A missing, non-numeric, zero or negative FILETIME reads as "never or unknown".
        var lastLogon = long.TryParse(target.Get("lastLogonTimestamp"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var fileTime) && fileTime > 0
            ? DateTime.FromFileTimeUtc(fileTime).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
            : "never or unknown";
        lines.Add("lastLogonTimestamp: " + lastLogon + " (replicated; up to 14 days behind)");
        var logged = context.HasCollector("security-log");
        if (logged)
        {
            var sid = target.ObjectSid;
            // Event counts for the target's SID are summed over every matching row; a target
            // without objectSid counts 0.
            var events = sid is null ? 0 : context.Snapshot.LogonEvidence
                .Where(e => e.AccountSid == sid && e.EventId is 4624 or 4768 or 4769)
                .Sum(e => e.Count);
            lines.Add("logon events 4624/4768/4769 in the collected window: " + events.ToString(CultureInfo.InvariantCulture));
        }
        lines.AddRange(details ?? []);
        // The state is Known only when the security-log collector ran; otherwise the last text
        // explains the gap.
        return new ImpactAnalysis(
            logged ? ImpactState.Known : ImpactState.Unknown,
            summary,
            "Security log 4624/4768/4769 on DCs (security-log collector) and lastLogonTimestamp",
            "Security-log read on DCs",
            "security log not collected: last use unknown beyond lastLogonTimestamp",
            lines,
            context.Paths?.BlastRadius(target.Dn));
    }
}
