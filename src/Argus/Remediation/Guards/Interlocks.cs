/*
 * Decides whether one remediation plan item may be applied. It resolves the item's target and each
 * changed DN through the scan context's index, then tests the LDAP changes and the script text
 * against fixed prohibitions. Violations are collected rather than thrown, so one item can report
 * several, and an empty list is the only signal to proceed. Objects the index cannot find are
 * skipped by the per-change checks, and they count as Unknown/None for the script checks.
 */
using Argus.Core.Identity;
using Argus.Core.Model;
using Argus.Core.Security;
using Argus.Core.Snapshots;
using Argus.Remediation.Model;

namespace Argus.Remediation.Guards;

/// <summary>Normative interlock violation (§19.2).</summary>
public sealed record GuardViolation(string Guard, string Message);

/// <summary>
/// NEVER-DO interlocks (§19.2). Any violation blocks the item.
/// </summary>
public static class Interlocks
{
    /// <summary>
    /// Kinds treated as non-human, used by the Protected Users, forced-change and script checks.
    /// SyncInfrastructure is listed, so a sync account hit by a password change gets both the
    /// non-human and the sync violation.
    /// </summary>
    public static readonly IReadOnlySet<IdentityKind> NonHumanKinds = new HashSet<IdentityKind>
    {
        IdentityKind.ServiceAccount, IdentityKind.ManagedServiceAccount,
        IdentityKind.GroupManagedServiceAccount, IdentityKind.DelegatedManagedServiceAccount,
        IdentityKind.MachineAccount, IdentityKind.DomainController,
        IdentityKind.SyncInfrastructure, IdentityKind.InfrastructureAccount,
        IdentityKind.Krbtgt,
    };

    private static readonly HashSet<string> PasswordAttributes = new(StringComparer.OrdinalIgnoreCase)
    {
        "pwdLastSet", "unicodePwd", "userPassword",
    };

    /// <summary>Evaluates all interlocks. Empty when the item may proceed.</summary>
    public static IReadOnlyList<GuardViolation> Check(PlanItem item, ScanContext context)
    {
        ArgumentNullException.ThrowIfNull(item);
        ArgumentNullException.ThrowIfNull(context);

        var violations = new List<GuardViolation>();
        // The GUID lookup comes first and the DN is only a fallback. When neither matches, kind
        // stays Unknown and role None, so the item-level script checks cannot fire.
        var target = context.Index.ByGuid(item.ObjectGuid) ?? context.Index.ByDn(item.TargetDn);
        IdentityKind kind = target is null ? IdentityKind.Unknown : context.KindOf(target);
        InfraRole role = target is null ? InfraRole.None : context.ClassificationOf(target).InfraRole;

        // krbtgt is never modified by generic apply.
        if (kind == IdentityKind.Krbtgt ||
            item.Changes.Any(c => IsKrbtgt(context, c.Dn)))
        {
            // Raised when the item's own target is krbtgt, or when any single change's DN resolves
            // to krbtgt. A plan aimed at another object therefore still trips it.
            violations.Add(new GuardViolation(
                "KrbtgtExcludedFromPlan",
                "krbtgt is excluded from generic plan/apply; use `adx krbtgt-reset` (guided double reset)."));
        }

        // Never modify the account we are running as.
        string? runningSid = context.Snapshot.Runtime.RunningIdentitySid;
        // This guard is skipped when the snapshot records no running SID or the index lacks that
        // SID. Otherwise the changes are compared to its DN case-insensitively.
        DirectoryObject? running = runningSid is not null ? context.Index.BySid(runningSid) : null;
        if (running is not null &&
            item.Changes.Any(c => string.Equals(c.Dn, running.Dn, StringComparison.OrdinalIgnoreCase)))
        {
            violations.Add(new GuardViolation(
                "NeverModifiesRunningIdentity",
                "The plan would modify the account running this tool."));
        }

        foreach (LdapChange c in item.Changes)
        {
            DirectoryObject? changed = context.Index.ByDn(c.Dn);

            // Never remove the last member of a group.
            if (string.Equals(c.Attribute, "member", StringComparison.OrdinalIgnoreCase) &&
                c.Operation == ChangeOperation.Delete &&
                changed is not null &&
                (c.Values.Count == 0 || context.Index.DirectMembers(changed).Count() - c.Values.Count < 1))
            {
                // A delete with no values clears the whole member attribute, so it always counts
                // as emptying the group. Otherwise the number of values is subtracted from the
                // direct member count: 2 members minus 2 values gives 0 and is blocked, while 3
                // minus 2 leaves 1 and passes.
                violations.Add(new GuardViolation(
                    "NeverRemovesLastGroupMember",
                    "Removing this member would leave the group empty."));
            }

            // Never add a non-human identity to Protected Users (breaks
            // NTLM/delegation/cached logon) (§5.10).
            if (string.Equals(c.Attribute, "member", StringComparison.OrdinalIgnoreCase) &&
                c.Operation is ChangeOperation.Add or ChangeOperation.Replace)
            {
                string? groupSid = changed?.ObjectSid;
                // The group is recognised only by its SID's RID being 525. A group missing from
                // the index has no SID here and is never checked.
                if (groupSid is not null && WellKnownSids.RidOf(groupSid) == 525)
                {
                    foreach (string member in c.Values)
                    {
                        DirectoryObject? m = context.Index.ByDn(member);
                        if (m is not null && NonHumanKinds.Contains(context.KindOf(m)))
                        {
                            // One violation is added per offending member, so two non-human
                            // members in one change yield two entries. Members the index cannot
                            // resolve are not checked.
                            violations.Add(new GuardViolation(
                                "NeverProtectedUsersForNhi",
                                "Non-human identities are never added to Protected Users " +
                                "(it breaks NTLM/delegation/cached use)."));
                        }
                    }
                }
            }

            // Never force a password change for a non-human identity outside the coordinated
            // rotation templates; never rotate sync/SSO accounts (§5.11, §5.12).
            if (PasswordAttributes.Contains(c.Attribute) && changed is not null)
            {
                IdentityKind k = context.KindOf(changed);
                InfraRole r = context.ClassificationOf(changed).InfraRole;

                if (NonHumanKinds.Contains(k))
                {
                    violations.Add(new GuardViolation(
                        "NeverForceChangeNhi",
                        "A forced password change is never scheduled for a non-human identity; " +
                        "use RotateServiceAccountPassword / MigrateToGmsa."));
                }
                if (k == IdentityKind.SyncInfrastructure ||
                    r is InfraRole.AzureAdConnectSync or InfraRole.AzureAdConnectSyncAlt
                        or InfraRole.SsoServiceAccount or InfraRole.AdfsServiceAccount)
                {
                    violations.Add(new GuardViolation(
                        "SyncAccountsNeverRotated",
                        "Sync / Seamless SSO / AD FS accounts are never rotated by this tool; " +
                        "follow the vendor procedure."));
                }
            }
        }

        // A script that forces a password change is blocked the same way,
        // even when no LdapChange carries it.
        if ((item.Script.Contains("Set-ADAccountPassword", StringComparison.OrdinalIgnoreCase) ||
             item.Script.Contains("pwdLastSet", StringComparison.OrdinalIgnoreCase)) &&
            NonHumanKinds.Contains(kind) &&
            !string.Equals(item.Template, "RotateServiceAccountPassword", StringComparison.Ordinal) &&
            !string.Equals(item.Template, "RotateMachinePassword", StringComparison.Ordinal))
        {
            // Unlike the per-change checks, this uses the item target's kind and matches the
            // cmdlet or attribute name anywhere in the script text, case-insensitively. Only the
            // two rotation templates named here are exempt.
            violations.Add(new GuardViolation(
                "NeverForceChangeNhi",
                "Scripts may not force a password change on a non-human identity outside the " +
                "coordinated rotation template."));
        }
        // This sync check has no template exemption, so even a rotation template script is blocked
        // when the target is a sync, SSO or AD FS account.
        if ((item.Script.Contains("Set-ADAccountPassword", StringComparison.OrdinalIgnoreCase) ||
             item.Script.Contains("pwdLastSet", StringComparison.OrdinalIgnoreCase)) &&
            (kind == IdentityKind.SyncInfrastructure ||
             role is InfraRole.AzureAdConnectSync or InfraRole.AzureAdConnectSyncAlt
                 or InfraRole.SsoServiceAccount or InfraRole.AdfsServiceAccount))
        {
            violations.Add(new GuardViolation(
                "SyncAccountsNeverRotated",
                "Sync / Seamless SSO / AD FS accounts are never rotated by this tool."));
        }

        return violations;
    }

    private static bool IsKrbtgt(ScanContext context, string dn)
    {
        DirectoryObject? d = context.Index.ByDn(dn);
        return d is not null && context.KindOf(d) == IdentityKind.Krbtgt;
    }
}
