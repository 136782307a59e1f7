/*
 * Holds a fixed, process-wide list of remediation templates and lets callers find the ones
 * registered for a finding's check id, or print the whole list. The list is built once by Create,
 * behind a Lazy, and read through All; For and Describe both work from that same list. The private
 * helpers are not called while the list is built. They are handed to templates as group filters or
 * evidence predicates and run later against each scan's ScanContext. So whether a template's group
 * filter matches, or its evidence counts as available, depends on the scan's Tier0 data and on
 * which collectors ran.
 */
using Argus.Core.Identity;
using Argus.Core.Model;
using Argus.Core.Security;
using Argus.Core.Snapshots;
using Argus.Remediation.Model;

namespace Argus.Remediation.Templates;

/// <summary>
/// The remediation catalog. Each template is offered for the finding checks it is registered for.
/// </summary>
public static class TemplateCatalog
{
    /// <summary>
    /// Lazy&lt;T&gt; in its default thread-safe mode runs Create at most once, even under
    /// concurrent first access, and every caller then shares the same template instances. If Create
    /// throws, that exception is cached and rethrown on every later read of All, so a bad template
    /// constructor breaks the whole catalog rather than one entry.
    /// </summary>
    private static readonly Lazy<IReadOnlyList<IRemediationTemplate>> Lazy = new(Create);

    /// <summary>All templates, built once.</summary>
    public static IReadOnlyList<IRemediationTemplate> All => Lazy.Value;

    /// <summary>
    /// Matching is an exact, case-sensitive string comparison against each template's CheckIds. A
    /// check id can be registered on more than one template, so callers must expect zero, one or
    /// several results. They come back in catalog order. An unknown id yields an empty sequence
    /// rather than an error. The query is lazy and is re-run on each enumeration, but the
    /// underlying list never changes after it is built.
    /// </summary>
    public static IEnumerable<IRemediationTemplate> For(string checkId) =>
        All.Where(t => t.CheckIds.Contains(checkId));

    // --- condition helpers (pure functions of the scan snapshot) ---

    private static bool Tier0Group(ScanContext c, DirectoryObject g) => c.Tier0.Tier0GroupDns.Contains(g.Dn);

    // 525 = Protected Users
    private static bool ProtectedUsers(ScanContext c, DirectoryObject g) =>
        g.ObjectSid is { } s && WellKnownSids.RidOf(s) == 525;

    /// <summary>
    /// True only when both the dc-host and sysvol collectors ran for this scan. The check id is
    /// tested only for being non-empty; it does not otherwise change the result. Every caller
    /// passes a literal id, so in practice this is a collector check that keeps the audit id
    /// visible at the call site.
    /// </summary>
    private static bool AuditOn(ScanContext c, string checkId) =>
        c.HasCollector("dc-host") && c.HasCollector("sysvol") && !string.IsNullOrEmpty(checkId);

    /// <summary>
    /// Array order is catalog order, so it sets the order of results from For and the line order of
    /// Describe. Tier0Group and ProtectedUsers are passed as method groups, and the
    /// evidenceAvailable lambdas capture nothing. None of them run here; templates call them per
    /// scan. Named arguments let some calls give auditValue after evidenceAvailable without
    /// changing its meaning. To add a remediation, add an entry to this array. For will offer it
    /// for each id in its checkIds, with no registration step elsewhere.
    /// </summary>
    private static IReadOnlyList<IRemediationTemplate> Create() => new IRemediationTemplate[]
    {
        // --- UAC flag templates ---

        new UacFlagTemplate(
            name: "RemoveUnconstrainedDelegation",
            checkIds: new[] { "ADX-KRB-001", "ADX-KRB-002" },
            flagBit: 524288,
            mustBeSet: false,
            impactNote: "Services on this host that rely on unconstrained delegation stop forwarding user TGTs; use constrained/RBCD delegation instead."),

        new UacFlagTemplate(
            name: "RemoveProtocolTransition",
            checkIds: new[] { "ADX-KRB-003" },
            flagBit: 16777216,
            mustBeSet: false,
            impactNote: "Services using S4U2Self protocol transition (non-Kerberos front ends) lose delegation."),

        new UacFlagTemplate(
            name: "RequireKerberosPreauth",
            checkIds: new[] { "ADX-KRB-011" },
            flagBit: 4194304,
            mustBeSet: false,
            impactNote: "Clients that cannot perform Kerberos pre-authentication (rare legacy/UNIX) fail to authenticate."),

        new UacFlagTemplate(
            name: "ClearDesOnly",
            checkIds: new[] { "ADX-KRB-013" },
            flagBit: 2097152,
            mustBeSet: false,
            impactNote: "DES-only clients (removed on WS2025) break; the account needs a password reset to gain AES keys."),

        new UacFlagTemplate(
            name: "ClearPasswordNotRequired",
            checkIds: new[] { "ADX-STALE-005" },
            flagBit: 32,
            mustBeSet: false,
            impactNote: "The account can no longer have an empty password; set one first if it has none."),

        new UacFlagTemplate(
            name: "ClearReversibleEncryption",
            checkIds: new[] { "ADX-STALE-006" },
            flagBit: 128,
            mustBeSet: false,
            impactNote: "Apps needing reversible passwords (CHAP/Digest) break; the stored reversible value persists until the next reset."),

        new UacFlagTemplate(
            name: "MarkSensitiveCannotBeDelegated",
            checkIds: new[] { "ADX-PRIV-006" },
            flagBit: 1048576, mustBeSet: true,
            impactNote: "Delegated access on behalf of this privileged human account stops working (intended).",
            applyToKinds: new[] { IdentityKind.Human }),

        // --- attribute clears ---

        new AttributeClearTemplate(
            name: "RemoveConstrainedDelegation",
            checkIds: new[] { "ADX-KRB-004" },
            attribute: "msDS-AllowedToDelegateTo",
            reversibility: Reversibility.Reversible,
            impactNote: "The service loses delegation to the listed SPNs."),

        new AttributeClearTemplate(
            name: "RemoveRbcd",
            checkIds: new[] { "ADX-KRB-006" },
            attribute: "msDS-AllowedToActOnBehalfOfOtherIdentity",
            reversibility: Reversibility.Reversible,
            impactNote: "Principals configured for resource-based delegation to this host lose it.",
            requireKnownValues: true),

        new AttributeClearTemplate(
            name: "RemoveSidHistory",
            checkIds: new[] { "ADX-PRIV-014" },
            attribute: "sIDHistory",
            reversibility: Reversibility.Irreversible,
            impactNote: "Access that relied on the historical SID (migrations) is lost; confirm migration is complete."),

        new AttributeClearTemplate(
            name: "RemoveCleartextPasswordAttribute",
            checkIds: new[] { "ADX-OBJ-006" },
            attribute: "userPassword",
            reversibility: Reversibility.Irreversible,
            impactNote: "Applications reading userPassword (legacy LDAP apps) lose the value; rotate the exposed password afterwards."),

        new AttributeClearTemplate(
            name: "RemoveKeyCredential",
            checkIds: new[] { "ADX-SHDW-002" },
            attribute: "msDS-KeyCredentialLink",
            reversibility: Reversibility.Reversible,
            impactNote: "Windows Hello for Business / device keys on this object stop working until re-registered."),

        // --- DACL trustee removal ---

        new RemoveAceTemplate(
            name: "RemoveAce",
            checkIds: new[]
            {
                "ADX-ACL-002", "ADX-ACL-003", "ADX-ACL-004", "ADX-ACL-005", "ADX-ACL-006", "ADX-ACL-007", "ADX-ACL-008", "ADX-ACL-009",
                "ADX-PRIV-003", "ADX-PRIV-005", "ADX-PRIV-012", "ADX-PRIV-013", "ADX-PRIV-022", "ADX-PRIV-024", "ADX-SHDW-001",
                "ADX-GPO-001", "ADX-DNS-002", "ADX-DNS-004", "ADX-ADCS-004", "ADX-ADCS-005",
                "ADX-HYB-004", "ADX-HYB-005", "ADX-NHI-013", "ADX-NHI-015"
            }),

        new RemoveAceTemplate(
            name: "ScopeKdsRootKeyAcl",
            checkIds: new[] { "ADX-NHI-008" }),

        new RemoveAceTemplate(
            name: "RestrictDmsaCreateChild",
            checkIds: new[] { "ADX-NHI-009" }),

        new RemoveAceTemplate(
            name: "RestrictDmsaLinkWrite",
            checkIds: new[] { "ADX-NHI-010" }),

        new RemoveAceTemplate(
            name: "ScopeGmsaReaders",
            checkIds: new[] { "ADX-NHI-002", "ADX-ACL-001", "ADX-NHI-012" },
            sdAttribute: "msDS-GroupMSAMembership"),

        // --- group membership removal ---

        new RemoveGroupMemberTemplate(
            name: "RemoveFromPrivilegedGroup",
            checkIds: new[]
            {
                "ADX-PRIV-001", "ADX-PRIV-002", "ADX-PRIV-008", "ADX-PRIV-009", "ADX-PRIV-010", "ADX-PRIV-011",
                "ADX-PRIV-016", "ADX-PRIV-017", "ADX-NHI-004", "ADX-STALE-007", "ADX-NHI-011"
            },
            groupFilter: Tier0Group),

        new RemoveGroupMemberTemplate(
            name: "RemoveNhiFromProtectedUsers",
            checkIds: new[] { "ADX-PRIV-007" },
            groupFilter: ProtectedUsers),

        // --- attribute sets ---

        new AttributeSetTemplate(
            name: "SetMachineAccountQuotaZero",
            checkIds: new[] { "ADX-OBJ-001" },
            attribute: "ms-DS-MachineAccountQuota",
            value: "0",
            impact: "Non-admin users can no longer join computers; delegate computer creation on specific OUs to the provisioning group first."),

        // --- registry policies ---

        new RegistryPolicyScriptTemplate(
            name: "EnforceLdapSigning",
            checkIds: new[] { "ADX-PROT-001" },
            key: @"SYSTEM\CurrentControlSet\Services\NTDS\Parameters",
            valueName: "LDAPServerIntegrity", enforceValue: 2, auditValue: null,
            evidenceLog: "Directory Service log event 2889 (unsigned binds), requires NTDS diagnostics '16 LDAP Interface Events' >= 2 (AUD-002)",
            rightNeeded: "Event Log Readers on DCs",
            evidenceAvailable: c => AuditOn(c, "ADX-AUD-002"),
            impact: "Clients binding without signing (simple binds over 389, old appliances) fail."),

        new RegistryPolicyScriptTemplate(
            name: "EnforceLdapChannelBinding",
            checkIds: new[] { "ADX-PROT-002", "ADX-AUD-003" },
            key: @"SYSTEM\CurrentControlSet\Services\NTDS\Parameters",
            valueName: "LdapEnforceChannelBinding", enforceValue: 2,
            evidenceLog: "Directory Service events 3074/3075 (CBT audit, KB4520412) — only when LdapEnforceChannelBinding >= 1 (AUD-003)",
            rightNeeded: "Event Log Readers on DCs",
            evidenceAvailable: c => AuditOn(c, "ADX-AUD-003"),
            auditValue: 1,
            impact: "LDAPS clients without channel-binding support fail."),

        new RegistryPolicyScriptTemplate(
            name: "RequireSmbSigning",
            checkIds: new[] { "ADX-PROT-003" },
            key: @"SYSTEM\CurrentControlSet\Services\LanmanServer\Parameters",
            valueName: "RequireSecuritySignature", enforceValue: 1, auditValue: null,
            evidenceLog: "SMB client capability (no audit log)",
            rightNeeded: "none",
            evidenceAvailable: _ => false, // nothing to audit: a SMB client just fails at negotiation
            impact: "SMB clients that cannot sign (very old devices) fail."),

        new RegistryPolicyScriptTemplate(
            name: "DisableNtlmV1",
            checkIds: new[] { "ADX-PROT-004" },
            key: @"SYSTEM\CurrentControlSet\Control\Lsa",
            valueName: "LmCompatibilityLevel", enforceValue: 5, auditValue: null,
            evidenceLog: "Security log 4624 with LmPackageName = NTLM V1 over N days (needs the Security-log collector and Audit Logon, AUD-001)",
            rightNeeded: "Security-log read (beyond Event Log Readers)",
            evidenceAvailable: c => c.HasCollector("security-log"),
            impact: "Clients still authenticating with NTLMv1 fail."),

        new RegistryPolicyScriptTemplate(
            name: "DisableLmHashStorage",
            checkIds: new[] { "ADX-PROT-005" },
            key: @"SYSTEM\CurrentControlSet\Control\Lsa",
            valueName: "NoLMHash", enforceValue: 1, auditValue: null,
            evidenceLog: "none needed",
            rightNeeded: "none",
            evidenceAvailable: _ => true,
            impact: "LM hashes stop being stored at the next password change (no client impact)."),

        new RegistryPolicyScriptTemplate(
            name: "RestrictNtlm",
            checkIds: new[] { "ADX-PROT-009", "ADX-AUD-004" },
            key: @"SYSTEM\CurrentControlSet\Control\Lsa\MSV1_0",
            valueName: "RestrictSendingNTLMTraffic", enforceValue: 2,
            auditValue: 1, // 1 = audit: operational log 8001-8004 becomes the offender-source report
            evidenceLog: "NTLM operational log 8001-8004 in audit mode",
            rightNeeded: "Event Log Readers",
            evidenceAvailable: c => c.HasCollector("dc-host"),
            impact: "Outbound NTLM from DCs is blocked."),

        new RegistryPolicyScriptTemplate(
            name: "EnableLsaProtection",
            checkIds: new[] { "ADX-DC-003" },
            key: @"SYSTEM\CurrentControlSet\Control\Lsa",
            valueName: "RunAsPPL", enforceValue: 1, auditValue: null,
            evidenceLog: "CodeIntegrity events 3033/3063 (LSA plug-in load audit)",
            rightNeeded: "Event Log Readers",
            evidenceAvailable: c => c.HasCollector("dc-host"),
            impact: "Unsigned LSA plug-ins/password filters stop loading (check the AD Argus filter DLL is signed)."),

        new RegistryPolicyScriptTemplate(
            name: "RemoveRc4FromDcDefault",
            checkIds: new[] { "ADX-KRB-010" },
            key: @"SYSTEM\CurrentControlSet\Services\Kdc",
            valueName: "DefaultDomainSupportedEncTypes", enforceValue: 24, auditValue: null,
            evidenceLog: "Security log 4769 ticket encryption type and System events 201-205",
            rightNeeded: "Security-log read + Event Log Readers",
            evidenceAvailable: c => c.HasCollector("security-log"),
            impact: "Accounts without AES keys (never reset since DFL 2008) fail Kerberos."),

        new RegistryPolicyScriptTemplate(
            name: "EnforceStrongCertificateBinding",
            checkIds: new[] { "ADX-ADCS-022" },
            key: @"SYSTEM\CurrentControlSet\Services\Kdc",
            valueName: "StrongCertificateBindingEnforcement", enforceValue: 2,
            auditValue: 1,
            evidenceLog: "System log events 39/40/41 on DCs (corroborating)",
            rightNeeded: "Event Log Readers",
            evidenceAvailable: c => c.HasCollector("dc-host"),
            impact: "Certificates without the SID extension or a strong mapping fail logon."),

        new RegistryPolicyScriptTemplate(
            name: "RemoveWeakSchannelMapping",
            checkIds: new[] { "ADX-ADCS-023" },
            key: @"SYSTEM\CurrentControlSet\Control\SecurityProviders\Schannel",
            valueName: "CertificateMappingMethods", enforceValue: 24, auditValue: null,
            evidenceLog: "System log events 39/40/41",
            rightNeeded: "Event Log Readers",
            evidenceAvailable: c => c.HasCollector("dc-host"),
            impact: "Schannel UPN/subject-based mappings stop working."),

        new RegistryPolicyScriptTemplate(
            name: "EnableKerberosArmoring",
            checkIds: new[] { "ADX-PRIV-021" },
            key: @"Software\Microsoft\Windows\CurrentVersion\Policies\System\KDC\Parameters",
            valueName: "EnableCbacAndArmor", enforceValue: 1, auditValue: null,
            evidenceLog: "none",
            rightNeeded: "none",
            evidenceAvailable: _ => true, // 'supported', never 'required' — no client can break
            impact: "No client impact at 'supported'; enforcing FAST later can break old clients."),

        new RegistryPolicyScriptTemplate(
            name: "EnableLdapInterfaceDiagnostics",
            checkIds: new[] { "ADX-AUD-002" },
            key: @"SYSTEM\CurrentControlSet\Services\NTDS\Diagnostics",
            valueName: "16 LDAP Interface Events", enforceValue: 2, auditValue: null,
            evidenceLog: "none",
            rightNeeded: "none",
            evidenceAvailable: _ => true, // proof for AUD-002/003 depends on it
            impact: "Adds Directory Service log volume (event 2889 per unsigned bind)."),

        new ServiceDisableScriptTemplate(
            name: "DisableSpoolerOnDcs",
            checkIds: new[] { "ADX-PROT-006" },
            service: "Spooler",
            impact: "Printing from/through DCs stops; closes the MS-RPRN coercion primitive only."),

        new ServiceDisableScriptTemplate(
            name: "DisableWebClientOnDcs",
            checkIds: new[] { "ADX-PROT-007" },
            service: "WebClient",
            impact: "WebDAV client on DCs stops."),

        // --- credentialed ---

        // The template takes no password-age threshold (an older catalog's passwordAgeThresholdDays: 14);
        // its soak window keeps its own default of 14 days.
        new MigrateToGmsaTemplate(
            checkIds: new[] { "ADX-NHI-007" }),

        new RotateServiceAccountPasswordTemplate(
            checkIds: new[]
            {
                "ADX-KRB-012", "ADX-KRB-008",
                "ADX-PWD-020", "ADX-PWD-021", "ADX-PWD-022",
                "ADX-PWD-023", "ADX-PWD-024"
            }),

        new DenyInteractiveLogonGpoTemplate(
            checkIds: new[] { "ADX-NHI-006" }),

        new RotateMachinePasswordTemplate(
            checkIds: new[] { "ADX-NHI-014", "ADX-NHI-016" })
    };

    /// <summary>Human-readable catalog dump: one line per template with its name, transport,
    /// reversibility and check ids.</summary>
    public static string Describe() => string.Join(Environment.NewLine,
        All.Select(t => t.Name.PadRight(36) + " " + t.Transport.ToString().PadRight(14) + " " +
                        t.Reversibility.ToString().PadRight(12) + " " + string.Join(",", t.CheckIds)));
}
