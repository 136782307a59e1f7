/*
 * Produces readable steps and a PowerShell runbook for resetting the krbtgt password twice, plus a
 * warning log entry marking the start. The runbook resolves the PDC emulator and all DCs once and
 * resets on the PDC. It then polls every DC until pwdLastSet matches the value the reset returned,
 * and repeats once the operator confirms the ticket lifetime has passed.
 */
using System.Globalization;
using System.Text;
using Argus.Core.Logging;

namespace Argus.Remediation.Krbtgt;

/// <summary>
/// Guided double reset of the krbtgt account (ADX-KRB-007): generates an operator-driven
/// PowerShell runbook. This tool NEVER schedules a krbtgt reset and NEVER performs one itself
/// (excluded from generic plan/apply by construction).
/// </summary>
public static class KrbtgtGuidedReset
{
    public static IReadOnlyList<string> Steps(string domain, TimeSpan maxTicketLifetime) =>
    [
        $"1. Confirm every DC in {domain} is healthy and replicating (repadmin /replsummary shows 0 failures).",
        $"2. First reset of krbtgt on the PDC emulator.",
        "3. Wait for replication convergence of krbtgt pwdLastSet on every DC (the script polls each DC).",
        $"4. Wait at least the maximum user ticket lifetime ({maxTicketLifetime.TotalHours.ToString("0.#", CultureInfo.InvariantCulture)} h) " +
        "so tickets issued under the old key expire.",
        "5. Second reset of krbtgt on the PDC emulator.",
        "6. Wait for convergence again, then re-scan (KRB-007 should clear).",
    ];

    /// <summary>Builds the operator-driven PowerShell runbook.</summary>
    public static string Script(string domain, TimeSpan maxTicketLifetime)
    {
        // Formatted with up to two decimals, while Steps uses one, so 10 h 20 min shows as 10.33
        // here and 10.3 in the step list.
        string lifetime = maxTicketLifetime.TotalHours.ToString("0.##", CultureInfo.InvariantCulture);
        var sb = new StringBuilder();
        sb.Append("#Requires -Version 7.0\n");
        sb.Append($"# AD Argus Assess — guided krbtgt double reset for {domain}. Operator-driven; every step asks for confirmation.\n");
        sb.Append("Set-StrictMode -Version Latest\n$ErrorActionPreference = 'Stop'\nImport-Module ActiveDirectory\n");
        // Single quotes are doubled because the domain lands inside a PowerShell single-quoted
        // literal, so o'x.lab becomes 'o''x.lab'.
        sb.Append($"$domain = '{domain.Replace("'", "''", StringComparison.Ordinal)}'\n");
        sb.Append("$pdc = (Get-ADDomain -Identity $domain).PDCEmulator\n$dcs = (Get-ADDomainController -Filter * -Server $domain).HostName\n");
        // Any answer other than YES throws, and with ErrorActionPreference set to Stop the throw
        // ends the script. PowerShell's -ne is case-insensitive, so yes also passes.
        sb.Append("function Confirm-Step($text) { if ((Read-Host \"$text  Type YES to continue\") -ne 'YES') { throw \"Stopped by operator at: $text\" } }\n");
        // The 48 random bytes become a 64-character base64 password. The function returns
        // pwdLastSet as read from the PDC, and Wait-Convergence then expects that value on every
        // DC, polling each in turn every 15 seconds.
        sb.Append("function Reset-Krbtgt { $bytes = [byte[]]::new(48); [Security.Cryptography.RandomNumberGenerator]::Fill($bytes); $pw = ConvertTo-SecureString ([Convert]::ToBase64String($bytes)) -AsPlainText -Force; Set-ADAccountPassword -Identity krbtgt -Reset -NewPassword $pw -Server $pdc; (Get-ADUser krbtgt -Properties pwdLastSet -Server $pdc).pwdLastSet }\n");
        sb.Append("function Wait-Convergence($expected) { foreach ($dc in $dcs) { while ((Get-ADUser krbtgt -Properties pwdLastSet -Server $dc).pwdLastSet -ne $expected) { Write-Host \"waiting for $dc\"; Start-Sleep 15 } } }\n");
        sb.Append("Confirm-Step 'Step 1: all DCs healthy and replicating?'\n");
        sb.Append("Confirm-Step 'Step 2: first krbtgt reset on the PDC emulator?'\n$first = Reset-Krbtgt\nWait-Convergence $first\n");
        // The script does not time the wait between resets; it relies on the operator confirming
        // the elapsed time.
        sb.Append($"Write-Host 'Step 4: wait {lifetime} h (max ticket lifetime) before the second reset.'\n");
        sb.Append($"Confirm-Step 'Has at least {lifetime} h elapsed since the first reset converged?'\n");
        sb.Append("Confirm-Step 'Step 5: second krbtgt reset on the PDC emulator?'\n$second = Reset-Krbtgt\nWait-Convergence $second\nWrite-Host 'Done. Re-scan to confirm ADX-KRB-007 clears.'\n");
        return sb.ToString();
    }

    /// <summary>Logs the reset start.</summary>
    public static void LogStart(SafeLog log, string domain) =>
        log.Warn("krbtgt.guided-reset", ("domain", domain), ("mode", "operator-driven, never scheduled"));
}
