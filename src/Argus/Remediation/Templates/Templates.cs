/*
 * Defines remediation templates that turn a scan finding into either directory changes or an
 * emitted PowerShell script. A template first answers CanRemediate, then Preflight builds an
 * ImpactAnalysis naming the effect, the evidence source and the rights needed. Directory templates
 * return LdapChange records from Changes, each carrying new and prior values. Script templates
 * return PowerShell text from Script, built on the shared Ps quoting and header helpers. Every
 * change is computed from the object's state at call time, so results follow the snapshot the
 * context holds.
 */
using System.Globalization;
using System.Text;
using Argus.Core.Checks;
using Argus.Core.Identity;
using Argus.Core.Model;
using Argus.Core.Security;
using Argus.Core.Snapshots;
using Argus.Remediation.Guards;
using Argus.Remediation.Model;

namespace Argus.Remediation.Templates;

/// <summary>Remove explicit ACEs for one trustee from the target object's DACL.</summary>
public sealed class RemoveAceTemplate(string name, string[] checkIds, string? sdAttribute = null) : TemplateBase
{
    public override string Name { get; } = name;
    public override IReadOnlyList<string> CheckIds { get; } = checkIds;
    public override IReadOnlyList<string> Stages => ["capture prior security descriptor", "remove explicit ACEs for the trustee", "validate (check re-run on the object)"];

    /// <summary>
    /// Applies only when the base check passes, the finding names a trustee, and at least one
    /// explicit allow ACE for that trustee exists on the selected descriptor.
    /// </summary>
    public override bool CanRemediate(Finding finding, ScanContext context)
    {
        if (!base.CanRemediate(finding, context)) { return false; }
        var trustee = Sd.TrusteeOf(finding);
        return trustee is not null && ExplicitAces(Sd.Target(context, finding), trustee).Count > 0;
    }

    public override ImpactAnalysis Preflight(Finding finding, ScanContext context)
    {
        var target = Sd.Target(context, finding);
        // The null-forgiving operator relies on the trustee being non-null, which CanRemediate
        // requires before this is reached.
        var trustee = Sd.TrusteeOf(finding)!;
        var aces = ExplicitAces(target, trustee);
        // Inherited ACEs are counted, allow or deny, but never removed here: they come from the
        // parent, so the details tell the operator to fix them there.
        var inherited = (Descriptor(target)?.Dacl ?? []).Count(a => a.TrusteeSid == trustee && a.IsInherited);
        var details = new List<string>();
        // One detail line per explicit ACE, e.g. mask 0x20 prints as "ACE mask 0x20", plus the
        // object type GUID when the ACE is object-specific.
        details.AddRange(aces.Select(a => $"ACE mask 0x{a.AccessMask:X}" + (a.ObjectType is null ? string.Empty : $" objectType {a.ObjectType}")));
        if (inherited > 0) { details.Add($"{inherited.ToString(CultureInfo.InvariantCulture)} inherited ACE(s) remain: fix them on the parent container"); }
        return new ImpactAnalysis(
            ImpactState.Known,
            $"Removes {aces.Count.ToString(CultureInfo.InvariantCulture)} explicit ACE(s) for {context.Index.NameOfSid(trustee)}; the trustee loses these rights on this object (graph reach recomputed after apply).",
            "Graph (directory-derived); no log needed",
            "None beyond the scan",
            "n/a (graph-only analysis is never unknown)",
            details,
            context.Paths?.BlastRadius(target.Dn));
    }

    public override IReadOnlyList<LdapChange> Changes(Finding finding, ScanContext context)
    {
        var target = Sd.Target(context, finding);
        var trustee = Sd.TrusteeOf(finding)!;
        var before = Descriptor(target);
        // With no descriptor there is nothing to rewrite, so no change is produced rather than
        // writing an empty DACL.
        if (before is null) { return []; }
        // The predicate matches ExplicitAces exactly, so the ACEs Preflight reports are the ones
        // removed; deny and inherited entries for the trustee stay.
        var after = Sd.Without(before, a => a.TrusteeSid == trustee && !a.IsInherited && a.IsAllow);
        var attribute = sdAttribute ?? "nTSecurityDescriptor";
        // The whole descriptor is replaced, with the prior one kept base64-encoded alongside as
        // the old value for restoring it.
        return [new LdapChange(target.Dn, attribute, ChangeOperation.Replace, [Sd.ToBase64(after)], [Sd.ToBase64(before)], BinarySd: true)];
    }

    /// <summary>
    /// A null sdAttribute selects the object's main descriptor; otherwise the named attribute is
    /// looked up, giving null when the object lacks it.
    /// </summary>
    private SecurityDescriptorModel? Descriptor(DirectoryObject target) =>
        sdAttribute is null ? target.SecurityDescriptor : target.SdAttributes.GetValueOrDefault(sdAttribute);

    private List<AceModel> ExplicitAces(DirectoryObject target, string trustee) =>
        (Descriptor(target)?.Dacl ?? [])
        .Where(a => a.TrusteeSid == trustee && a.IsAllow && !a.IsInherited).ToList();
}

/// <summary>Remove one member from the groups selected by the supplied filter.</summary>
public sealed class RemoveGroupMemberTemplate(string name, string[] checkIds, Func<ScanContext, DirectoryObject, bool> groupFilter) : TemplateBase
{
    public override string Name => name;
    public override IReadOnlyList<string> CheckIds => checkIds;

    /// <summary>
    /// Remediable only when at least one resolved group in memberOf passes the supplied filter.
    /// </summary>
    public override bool CanRemediate(Finding finding, ScanContext context) =>
        base.CanRemediate(finding, context) && Groups(context, Sd.Target(context, finding)).Count > 0;

    public override ImpactAnalysis Preflight(Finding finding, ScanContext context)
    {
        var member = Sd.Target(context, finding);
        var groups = Groups(context, member);
        return new ImpactAnalysis(ImpactState.Known,
            $"Removes the member from {groups.Count.ToString(CultureInfo.InvariantCulture)} group(s); it loses the reach those groups grant (graph).",
            "Graph (directory-derived)", "None beyond the scan", "n/a (graph-only analysis is never unknown)",
            groups.Select(g => "group: " + g.DisplayName()).ToList(), context.Paths?.BlastRadius(member.Dn));
    }

    public override IReadOnlyList<LdapChange> Changes(Finding finding, ScanContext context)
    {
        var member = Sd.Target(context, finding);
        List<LdapChange> changes = [];
        // One Delete per selected group, each removing only this member's DN from that group's
        // member attribute.
        changes.AddRange(
            Groups(context, member)
            .Select(g => new LdapChange(g.Dn, "member", ChangeOperation.Delete, [member.Dn], [member.Dn])));
        return changes;
    }

    /// <summary>
    /// Turns each Delete back into an Add of the same DN, one description per line. Because it
    /// recomputes Changes from current memberOf, it has to be produced before the removal is
    /// applied.
    /// </summary>
    public override string? Rollback(Finding finding, ScanContext context) =>
        string.Join("\n", Changes(finding, context).Select(c =>
            new LdapChange(c.Dn, "member", ChangeOperation.Add, c.Values, []).Describe()));

    /// <summary>
    /// memberOf DNs that the index cannot resolve are dropped by OfType; sorting by DN
    /// case-insensitively keeps the group order stable across runs.
    /// </summary>
    private List<DirectoryObject> Groups(ScanContext context, DirectoryObject member) =>
        member.GetAll("memberOf").Select(context.Index.ByDn).OfType<DirectoryObject>()
              .Where(g => groupFilter(context, g)).OrderBy(g => g.Dn, StringComparer.OrdinalIgnoreCase).ToList();
}

/// <summary>Set one attribute to a desired value. The prior values are captured first.</summary>
public sealed class AttributeSetTemplate(
    string name, string[] checkIds, string attribute, string value, string impact) : TemplateBase
{
    public override string Name => name;
    public override IReadOnlyList<string> CheckIds => checkIds;

    /// <summary>
    /// The preflight is fixed text from the constructor and does not inspect the target, so it is
    /// always Known.
    /// </summary>
    public override ImpactAnalysis Preflight(Finding finding, ScanContext context) =>
        new(ImpactState.Known, impact, "Directory attribute state", "Write on the attribute (Domain Admins)", "n/a",
            [$"set {attribute} = {value}"]);

    public override IReadOnlyList<LdapChange> Changes(Finding finding, ScanContext context)
    {
        var target = Sd.Target(context, finding);
        var before = target.GetAll(attribute);
        // Skips the write only when exactly one value exists and equals the desired one; e.g.
        // values ["1","2"] with desired "1" still yield a Replace, and the old values are kept for
        // restoring.
        return before.Count == 1 && before[0] == value
            ? []
            : [new LdapChange(target.Dn, attribute, ChangeOperation.Replace, [value], before.ToArray())];
    }
}

/// <summary>Shared emission helpers.</summary>
internal static class Ps
{
    /// <summary>
    /// Builds a PowerShell single-quoted literal, doubling embedded quotes: it's becomes 'it''s'.
    /// </summary>
    public static string Q(string value) => "'" + value.Replace("'", "''", StringComparison.Ordinal) + "'";

    /// <summary>
    /// The [..16] slice requires a FindingId of at least 16 characters, otherwise it throws; strict
    /// mode and Stop make the emitted script halt on the first error.
    /// </summary>
    public static string Header(string template, Finding finding) =>
        "#Requires -Version 7.0\n"
        + $"# Emitted by AD Argus Assess — template {template} for {finding.CheckId} (finding {finding.FindingId[..16]}).\n"
        + "# Review before running. Run as an operator in a change window. Nothing here runs inside the scanner.\n"
        + "Set-StrictMode -Version Latest\n"
        + "$ErrorActionPreference = 'Stop'\n";
}

/// <summary>Registry-backed GPO configuration, emitted through GroupPolicy with
/// stages; when an audit value exists, audit mode runs before enforcement.</summary>
public sealed class RegistryPolicyScriptTemplate(
    string name,
    string[] checkIds,
    string key,
    string valueName,
    int enforceValue,
    int? auditValue,
    string evidenceLog,
    string rightNeeded,
    Func<ScanContext, bool> evidenceAvailable,
    string impact) : TemplateBase
{
    public override string Name => name;
    public override IReadOnlyList<string> CheckIds => checkIds;
    public override Transport Transport => Transport.EmittedScript;

    /// <summary>
    /// With an audit value the plan stages audit, review, then enforce; without one it pilots on
    /// one DC before rolling out through the DC policy.
    /// </summary>
    public override IReadOnlyList<string> Stages =>
        auditValue is not null
            ? [$"audit mode on all DCs ({valueName}={auditValue.Value.ToString(CultureInfo.InvariantCulture)})",
               "follow-up scan reviews audit events", $"enforce ({valueName}={enforceValue.ToString(CultureInfo.InvariantCulture)})", "validate (re-scan)"]
            : [$"pilot on one DC", $"all DCs via the Default Domain Controllers Policy", "validate (re-scan)"];

    /// <summary>
    /// Matches on check id alone and does not call the base check.
    /// </summary>
    public override bool CanRemediate(Finding finding, ScanContext context) => CheckIds.Contains(finding.CheckId);

    /// <summary>
    /// Impact is Unknown whenever the evidence probe reports no data for this context, otherwise
    /// Known.
    /// </summary>
    public override ImpactAnalysis Preflight(Finding finding, ScanContext context) =>
        new(evidenceAvailable(context) ? ImpactState.Known : ImpactState.Unknown,
            impact, evidenceLog, rightNeeded,
            "diagnostics not enabled → unknown; the plan starts in audit mode so evidence exists before enforcement",
            [$"registry: HKLM\\{key}\\{valueName}"]);

    public override string Script(Finding finding, ScanContext context)
    {
        var sb = new StringBuilder("param([ValidateSet('Audit','Enforce')] [string] $Stage = 'Audit', [string] $Gpo = 'Default Domain Controllers Policy')\n");
        sb.Append(Ps.Header(Name, finding));
        sb.Append("Import-Module GroupPolicy\n");
        // The Audit stage writes auditValue, or enforceValue when no audit value is configured, so
        // both stages set the same value in that case.
        sb.Append("$value = if ($Stage -eq 'Audit') { ").Append((auditValue ?? enforceValue).ToString(CultureInfo.InvariantCulture))
          .Append(" } else { ").Append(enforceValue.ToString(CultureInfo.InvariantCulture)).Append(" }\n");
        // Prior value first — the rollback script restates it.
        sb.Append("$before = Get-GPRegistryValue -Name $Gpo -Key ").Append(Ps.Q("HKLM\\" + key)).Append(" -ValueName ").Append(Ps.Q(valueName)).Append(" -ErrorAction SilentlyContinue\n");
        // The rollback file name is built from the template Name, unquoted, inside a single-quoted
        // literal.
        sb.Append("$rollbackFile = Join-Path $PSScriptRoot 'rollback-").Append(Name).Append(".txt'\n");
        // Written only if absent, so running Audit and then Enforce keeps the value recorded
        // before the first stage rather than the audit value.
        sb.Append("if (-not (Test-Path $rollbackFile)) { \"Previous value: $($before.Value)\" | Tee-Object -FilePath $rollbackFile }\n");
        sb.Append("Set-GPRegistryValue -Name $Gpo -Key ").Append(Ps.Q("HKLM\\" + key)).Append(" -ValueName ").Append(Ps.Q(valueName)).Append(" -Type DWord -Value $value\n");
        return sb.ToString();
    }

    /// <summary>
    /// Rollback is guidance text only; the prior value comes from the file Script wrote on its
    /// first run.
    /// </summary>
    public override string Rollback(Finding finding, ScanContext context) =>
        $"Restore the previous value recorded in rollback-{Name}.txt with Set-GPRegistryValue (or Remove-GPRegistryValue when it was unset), then gpupdate /force on the DCs.";
}

/// <summary>Coordinated rotation of a service account password: irreversible (the
/// new credential cannot be gotten back out), dependents first.</summary>
public sealed class RotateServiceAccountPasswordTemplate(string[] checkIds) : TemplateBase
{
    public override string Name => "RotateServiceAccountPassword";
    public override IReadOnlyList<string> CheckIds => checkIds;
    public override IReadOnlyList<IdentityKind> AppliesTo => [IdentityKind.ServiceUser, IdentityKind.StandaloneManagedServiceAccount];
    public override Reversibility Reversibility => Reversibility.Irreversible;
    public override Transport Transport => Transport.EmittedScript;

    public override IReadOnlyList<string> Stages =>
        ["1 inventory dependent hosts/services", "2 operator confirms each host", "3 rotate and update dependents in one window", "4 verify Kerberos 4769 success per host"];

    /// <summary>
    /// Excludes accounts classified as KrbTgt, MSA service, ADFS service or AAD Connect sync, on
    /// top of the base check.
    /// </summary>
    public override bool CanRemediate(Finding finding, ScanContext context) =>
        base.CanRemediate(finding, context)
        && context.ClassificationOf(Sd.Target(context, finding)).InfraRole is not (InfraRole.KrbTgt or InfraRole.MsaService or InfraRole.AdfsService or InfraRole.AadConnectSync);

    public override ImpactAnalysis Preflight(Finding finding, ScanContext context)
    {
        var target = Sd.Target(context, finding);
        var dependents = context.NhiByDn.GetValueOrDefault(target.Dn)?.DependentHosts ?? Array.Empty<string>();
        // Dependent hosts come from the NHI record for this DN; an account with no record yields
        // an empty list and no host detail lines.
        var lastUse = LastUse(context, target, "Rotation breaks every service, scheduled task or app pool still configured with the old password.",
            [.. dependents.Select(h => "dependent host: " + h)]);
        // Appends to the base details rather than replacing them; the blast radius reads
        // "unavailable" when no path data is loaded.
        return lastUse with
        {
            Details =
            [
                .. lastUse.Details,
                "services/tasks/app pools on dependents: best-effort via optional WinRM — not collected in this scan (unknown)",
                "NhiBlastRadius: " + (context.Paths?.BlastRadius(target.Dn).ToString(CultureInfo.InvariantCulture) ?? "unavailable")
            ]
        };
    }

    public override string Script(Finding finding, ScanContext context)
    {
        var target = Sd.Target(context, finding);
        var account = target.Get("sAMAccountName") ?? target.Dn;
        var hosts = context.NhiByDn.GetValueOrDefault(target.Dn)?.DependentHosts ?? Array.Empty<string>();
        var sb = new StringBuilder(Ps.Header(Name, finding));
        sb.Append("# IRREVERSIBLE: the previous secret cannot be recovered. Coordinated rotation, not a forced change.\n");
        sb.Append("$account = ").Append(Ps.Q(account)).Append('\n');
        // Each host becomes a quoted array element; with no hosts this emits @() and the
        // confirmation loop below does nothing.
        sb.Append("$hosts = @(").Append(string.Join(", ", hosts.Select(Ps.Q))).Append(")\n");
        // Any answer other than exactly yes throws, ending the script before the password is
        // reset.
        sb.Append("foreach ($h in $hosts) { $ok = Read-Host \"Confirm dependents on $h are listed and reachable (yes/no)\"; if ($ok -ne 'yes') { throw \"Stopped at $h\" } }\n");
        // 24 random bytes encode to 32 base64 characters with no padding, since 24 is a multiple
        // of 3.
        sb.Append("$bytes = [byte[]]::new(24); [Security.Cryptography.RandomNumberGenerator]::Fill($bytes); $new = [Convert]::ToBase64String($bytes)  # 32 random chars, or use your vault's generator\n");
        sb.Append("Set-ADAccountPassword -Identity $account -Reset -NewPassword (ConvertTo-SecureString $new -AsPlainText -Force)\n");
        sb.Append("Write-Host \"New password for ${account}: $new\"\n");
        sb.Append("# Update each dependent (service / task / app pool) with the new secret here, then verify 4769 success per host.\n");
        // Removes the plaintext variable after the dependents are meant to have been updated.
        sb.Append("Remove-Variable new\n");
        return sb.ToString();
    }

    public override string Rollback(Finding finding, ScanContext context) =>
        "IRREVERSIBLE: the previous secret is not recoverable. Rollback = rotate again and re-point dependents.";
}
