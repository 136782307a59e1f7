/*
 * Helpers used by remediation guards to locate a finding's target object, strip ACEs from a
 * security descriptor and serialize it as base64, and pull a trustee SID out of a finding.
 */
using Argus.Core.Checks;
using Argus.Core.Model;
using Argus.Core.Security;
using Argus.Core.Snapshots;

namespace Argus.Remediation.Guards;

/// <summary>Security-descriptor and finding helpers.</summary>
internal static class Sd
{
    public static string ToBase64(SecurityDescriptorModel sd) =>
        Convert.ToBase64String(SecurityDescriptorParser.ToBinary(sd));

    /// <summary>Copy of the descriptor without the ACEs matched by `remove`.</summary>
    public static SecurityDescriptorModel Without(SecurityDescriptorModel sd, Func<AceModel, bool> remove) =>
        sd with { Dacl = [.. sd.Dacl.Where(a => !remove(a))] };

    public static DirectoryObject? Target(ScanContext context, Finding finding) =>
        context.Index.ByGuid(finding.Subject.ObjectGuid) ?? context.Index.ByDn(finding.Subject.Dn.Value);

    /// <summary>Trustee SID from the evidence key, or from the first evidence line carrying "(S-1-...)".</summary>
    public static string? TrusteeOf(Finding finding)
    {
        string key = finding.EvidenceKey;
        if (key.StartsWith("S-1-", StringComparison.OrdinalIgnoreCase))
        {
            // A key like S-1-2-3|WriteDacl is cut at the first bar, and a key with no bar is
            // returned whole.
            int bar = key.IndexOf('|', StringComparison.Ordinal);
            return bar >= 0 ? key[..bar] : key;
        }

        EvidenceItem? item = finding.Evidence.FirstOrDefault(e =>
            (e.Trusted ?? e.Untrusted?.Value ?? string.Empty).Contains("(S-1-", StringComparison.Ordinal));
        string? text = item?.Trusted ?? item?.Untrusted?.Value;
        if (text is null)
        {
            return null;
        }

        // The +1 makes start point at the S, just past the last "(". For "x (S-1-2-3) may write",
        // the slice runs to the closing parenthesis and gives S-1-2-3. A missing ")" returns null.
        int start = text.LastIndexOf("(S-1-", StringComparison.Ordinal) + 1;
        int end = text.IndexOf(')', start);
        return end > start ? text[start..end] : null;
    }
}
