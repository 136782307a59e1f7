/*
 * Four remediation templates that each return a PowerShell script as text, together with a
 * preflight impact analysis and a rollback note, and all use the EmittedScript transport. Each
 * method first resolves the target directory object from the finding and scan context through
 * Sd.Target. Scripts begin with Ps.Header, and every value taken from the directory or from
 * configuration is inserted through Ps.Q. Most preflights start from the LastUse baseline and
 * append details to it with a record with-expression. Each template holds only the configuration
 * passed to its constructor, so calls can come in any order.
 */
using System.Globalization;
using System.Text;
using Argus.Core.Checks;
using Argus.Core.Identity;
using Argus.Core.Model;
using Argus.Core.Snapshots;
using Argus.Remediation.Guards;
using Argus.Remediation.Model;

namespace Argus.Remediation.Templates;

/// <summary>
/// Legacy service account -> gMSA, staged with a soak window. Emits an
/// ADX-NOTE script (discovery, create, PRINT-ONLY per-host reconfiguration
/// hints); ADX never runs it.
/// </summary>
public sealed class MigrateToGmsaTemplate : TemplateBase
{
    private readonly string[] checkIds;
    /// <summary>
    /// Used both in the stage text and in the script's stage-3 comment, formatted with the
    /// invariant culture so the digits do not change with the host locale.
    /// </summary>
    private readonly int soakDays;

    public MigrateToGmsaTemplate(string[] checkIds, int soakDays = 14)
    {
        this.checkIds = checkIds;
        this.soakDays = soakDays;
    }

    public override string Name => "MigrateToGmsa";
    public override IReadOnlyList<string> CheckIds => checkIds;
    public override IReadOnlyList<IdentityKind> AppliesTo => new[] { IdentityKind.ServiceAccount };
    public override Transport Transport => Transport.EmittedScript;

    /// <summary>
    /// A new array is built on every access, so the soak length shown always matches the
    /// constructor value.
    /// </summary>
    public override IReadOnlyList<string> Stages => new[]
    {
        "1 create gMSA scoped to the exact hosts",
        "2 reconfigure known dependents host by host",
        $"3 soak {soakDays.ToString(CultureInfo.InvariantCulture)} days with the old account enabled (watch 4625/4769 on the old account)",
        "4 disable (not delete) the old account after a clean soak",
        "5 retire",
    };

    public override ImpactAnalysis Preflight(Finding finding, ScanContext context)
    {
        DirectoryObject target = Sd.Target(context, finding);
        NonHumanIdentity? identity = context.NhiByDn.GetValueOrDefault(target.Dn);
        var details = new List<string>();
        // Outbound delegation is detected as an ordinary attribute, while RBCD is detected as a
        // key in the security-descriptor attributes; either one changes the verdict to "Review
        // required".
        if (target.Has("msDS-AllowedToDelegateTo") || target.SdAttributes.ContainsKey("msDS-AllowedToActOnBehalfOfOtherIdentity"))
        {
            details.Add("existing delegation/RBCD must be recreated on the gMSA");
        }

        // The details list the known dependent hosts first, then any delegation note; a target
        // with no NHI record contributes no host lines.
        ImpactAnalysis baseline = LastUse(context, target,
            details.Count == 0
                ? "Eligible (no blocking dependent found by agentless discovery — not confirmed safe)"
                : "Review required",
            [.. (identity?.DependentHosts ?? Array.Empty<string>()).Select(h => "known dependent: " + h), .. details]);
        // The with-expression copies the baseline and replaces only Details, so every result ends
        // with the line about what agentless discovery cannot see.
        return baseline with
        {
            Details = [.. baseline.Details, "hard-coded credentials, unregistered runas tasks and SaaS integrations are invisible to agentless discovery"],
        };
    }

    public override string Script(Finding finding, ScanContext context)
    {
        DirectoryObject target = Sd.Target(context, finding);
        // The trailing '$' is trimmed so that both computer-style and user-style names give a bare
        // base name; a missing attribute falls back to "svc".
        string sam = (target.Get("sAMAccountName") ?? "svc").TrimEnd('$');
        // Only names containing a dot are kept, so short host names never reach the principal list
        // or the DNSHostName.
        var hosts = (context.NhiByDn.GetValueOrDefault(target.Dn)?.DependentHosts ?? Array.Empty<string>())
            .Where(h => h.Contains('.', StringComparison.Ordinal))
            .ToArray();

        var script = new StringBuilder(Ps.Header(Name, finding));
        script.Append("$old = ").Append(Ps.Q(sam)).Append('\n');
        // The name is "g" plus the base name, cut to 15 characters, e.g. "svc_sqlreporting" gives
        // "gsvc_sqlreporting" (17), which is emitted as "gsvc_sqlreporti".
        string gmsaName = "g" + sam;
        script.Append("$gmsa = ")
            .Append(Ps.Q(gmsaName.Length > 15 ? gmsaName[..15] : gmsaName))
            .Append('\n');
        // Each host becomes its first DNS label plus "$", e.g. "web01.corp.local" becomes
        // 'web01$'; with no qualifying hosts this emits an empty "@()".
        script.Append("$hosts = @(")
            .Append(string.Join(", ", hosts.Select(h => Ps.Q(h.Split('.')[0] + "$"))))
            .Append(")\n");
        // The gMSA's DNSHostName is the first qualifying host, or the literal placeholder
        // "host.example" when there is none.
        script.Append("New-ADServiceAccount -Name $gmsa -DNSHostName ")
            .Append(Ps.Q(hosts.FirstOrDefault() ?? "host.example"))
            .Append(" -PrincipalsAllowedToRetrieveManagedPassword $hosts -KerberosEncryptionType AES256\n");
        // Stages 2 to 4 appear only as comments, so running the script creates the gMSA and
        // nothing else.
        script.Append("# Stage 2: reconfigure each dependent to run as \"$gmsa$\" (host by host).\n");
        script.Append("# Stage 3: soak ").Append(soakDays.ToString(CultureInfo.InvariantCulture)).Append(" days — the old account stays ENABLED; watch 4625/4769 for it.\n");
        script.Append("# Stage 4 (only after a clean soak): Disable-ADAccount -Identity $old  (disable, never delete)\n");
        return script.ToString();
    }

    public override string Rollback(Finding finding, ScanContext context)
        => "During the soak, rollback is continuing to use the old account. After stage 4: Enable-ADAccount the old account and Remove-ADServiceAccount the gMSA.";
}

/// <summary>
/// Denies interactive/RDP logon for an account via a new GPO linked to a
/// pilot OU. Emits a script (audit-before-restrict); ADX never runs it.
/// </summary>
public sealed class DenyInteractiveLogonGpoTemplate : TemplateBase
{
    private readonly string[] checkIds;

    public DenyInteractiveLogonGpoTemplate(string[] checkIds) => this.checkIds = checkIds;

    public override string Name => "DenyInteractiveLogonGpo";
    public override IReadOnlyList<string> CheckIds => checkIds;
    public override Transport Transport => Transport.EmittedScript;

    public override IReadOnlyList<string> Stages => new[]
    {
        "1 audit period (4624 type 2/10 for the account)",
        "2 deny via a new GPO linked to a pilot OU",
        "3 domain-wide",
    };

    public override ImpactAnalysis Preflight(Finding finding, ScanContext context)
    {
        DirectoryObject target = Sd.Target(context, finding);
        string? sid = target.ObjectSid;
        // A null SID yields 0 without scanning the evidence. Otherwise the counts of 4624 events
        // with logon type 2 or 10 for that SID are summed.
        int interactiveLogons = sid is null ? 0 : context.Snapshot.LogonEvidence
            .Where(e => e.AccountSid == sid && e.EventId == 4624 && e.LogonType is 2 or 10)
            .Sum(e => e.Count);
        ImpactAnalysis baseline = LastUse(context, target, "Denying interactive/RDP logon breaks any human use of this account.");
        // The count is reported only when the security-log collector ran; otherwise it is
        // "unknown", so missing data is never shown as zero logons.
        return baseline with
        {
            Details = [.. baseline.Details, $"4624 logon type 2/10 events: {(context.HasCollector("security-log") ? interactiveLogons.ToString(CultureInfo.InvariantCulture) : "unknown")}"],
        };
    }

    public override string Script(Finding finding, ScanContext context)
    {
        DirectoryObject target = Sd.Target(context, finding);
        // The OU is a mandatory parameter so the GPO is linked to a pilot OU the operator picks,
        // never domain-wide by default. PowerShell takes param only before the header's statements.
        var script = new StringBuilder("param([Parameter(Mandatory)] [string] $PilotOu)\n");
        script.Append(Ps.Header(Name, finding));
        script.Append("$sid = ").Append(Ps.Q(target.ObjectSid ?? string.Empty)).Append('\n');
        // The SID in the GPO name gives each account its own GPO and matches the "ADX deny
        // interactive" prefix that the rollback text refers to.
        script.Append("$gpo = New-GPO -Name ('ADX deny interactive ' + $sid)\n");
        // The deny rights are left as an instruction comment; the script creates and links the GPO
        // but does not write the privilege entries itself.
        script.Append("# Add SeDenyInteractiveLogonRight and SeDenyRemoteInteractiveLogonRight = *$sid to the GPO's GptTmpl.inf [Privilege Rights], then:\n");
        script.Append("New-GPLink -Guid $gpo.Id -Target $PilotOu -LinkEnabled Yes\n");
        return script.ToString();
    }

    public override string Rollback(Finding finding, ScanContext context)
        => "Remove-GPLink (or disable the link) for the 'ADX deny interactive' GPO.";
}

/// <summary>
/// Stale gMSA/computer passwords: emits a host-side (PRINT-ONLY) rotation
/// script — password rotation is performed on the host itself so the new
/// secret is never transmitted by ADX.
/// </summary>
public sealed class RotateMachinePasswordTemplate : TemplateBase
{
    private readonly string[] checkIds;

    public RotateMachinePasswordTemplate(string[] checkIds) => this.checkIds = checkIds;

    public override string Name => "RotateMachinePassword";
    public override IReadOnlyList<string> CheckIds => checkIds;
    public override IReadOnlyList<IdentityKind> AppliesTo => new[] { IdentityKind.ManagedServiceAccount };
    public override Transport Transport => Transport.EmittedScript;

    public override ImpactAnalysis Preflight(Finding finding, ScanContext context)
    {
        DirectoryObject target = Sd.Target(context, finding);
        // The host's dNSHostName, or "unknown", is the only added detail.
        return LastUse(context, target, "Host must be reachable and joined; rotation from the host itself is non-disruptive.",
            "dNSHostName: " + (target.Get("dNSHostName") ?? "unknown"));
    }

    public override string Script(Finding finding, ScanContext context)
    {
        DirectoryObject target = Sd.Target(context, finding);
        var script = new StringBuilder(Ps.Header(Name, finding));
        // If the object has no dNSHostName, the display name is used as the remote computer name.
        script.Append("$computer = ").Append(Ps.Q(target.Get("dNSHostName") ?? target.DisplayName())).Append('\n');
        // Reset-ADServiceAccountPassword runs on the host itself, so the new secret stays between
        // the host and its DC.
        script.Append("Invoke-Command -ComputerName $computer -ScriptBlock { param($a) Reset-ADServiceAccountPassword -Identity $a } -ArgumentList ")
            .Append(Ps.Q(target.Get("sAMAccountName") ?? target.DisplayName())).Append('\n');
        // This is advice only; nothing in the script checks the object's flags.
        script.Append("# Pre-created, never-joined objects (UAC 4128): delete or disable the object instead after confirming it is unused.\n");
        return script.ToString();
    }

    public override string Rollback(Finding finding, ScanContext context)
        => "None needed when the host is reachable (the host holds the new secret).";
}

/// <summary>
/// Disables a vulnerable service on a DC via a host-side (PRINT-ONLY) script.
/// </summary>
public sealed class ServiceDisableScriptTemplate : TemplateBase
{
    private readonly string name;
    private readonly string[] checkIds;
    private readonly string service;
    private readonly string impact;

    public ServiceDisableScriptTemplate(string name, string[] checkIds, string service, string impact)
    {
        this.name = name;
        this.checkIds = checkIds;
        this.service = service;
        this.impact = impact;
    }

    public override string Name => name;
    public override IReadOnlyList<string> CheckIds => checkIds;
    public override Transport Transport => Transport.EmittedScript;

    /// <summary>
    /// The decision depends only on whether the finding's check id is one of this template's
    /// configured ids.
    /// </summary>
    public override bool CanRemediate(Finding finding, ScanContext context)
        => CheckIds.Contains(finding.CheckId);

    /// <summary>
    /// The state is Known only when the dc-host collector ran; the impact text and service name
    /// come from the constructor.
    /// </summary>
    public override ImpactAnalysis Preflight(Finding finding, ScanContext context)
        => new(context.HasCollector("dc-host") ? ImpactState.Known : ImpactState.Unknown,
            impact,
            "DC service configuration (dc-host collector)",
            "Remote registry read on DCs",
            "service state unknown without the dc-host collector",
            new[] { "service: " + service });

    public override string Script(Finding finding, ScanContext context)
    {
        DirectoryObject target = Sd.Target(context, finding);
        // If the target has no dNSHostName, $dc is set to an empty quoted string.
        string host = target?.Get("dNSHostName") ?? string.Empty;
        var script = new StringBuilder(Ps.Header(Name, finding));
        script.Append("$dc = ").Append(Ps.Q(host)).Append('\n');
        // The service is stopped before its startup type is set to Disabled, so it is both halted
        // now and kept from restarting; the service name reaches the remote block as an argument.
        script.Append("Invoke-Command -ComputerName $dc -ScriptBlock { param($s) Stop-Service -Name $s -Force; Set-Service -Name $s -StartupType Disabled } -ArgumentList ").Append(Ps.Q(service)).Append('\n');
        return script.ToString();
    }

    /// <summary>
    /// Unlike the script, this text inserts the service name directly without Ps.Q.
    /// </summary>
    public override string Rollback(Finding finding, ScanContext context)
        => $"Set-Service -Name {service} -StartupType Automatic; Start-Service {service} on the DC.";
}
