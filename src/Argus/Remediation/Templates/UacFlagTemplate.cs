/*
 * Moves one userAccountControl bit into a wanted state: set when mustBeSet, cleared otherwise.
 * CanRemediate, Preflight and Changes all parse the current value with Current and compute the
 * result with Wanted. The raw string read is stored as the before-value, so the inherited Rollback
 * replaces it back.
 */
using System.Globalization;
using Argus.Core.Checks;
using Argus.Core.Identity;
using Argus.Core.Model;
using Argus.Remediation.Guards;
using Argus.Remediation.Model;

namespace Argus.Remediation.Templates;

/// <summary>Sets or clears one userAccountControl flag bit; the prior value is captured for rollback.</summary>
public sealed class UacFlagTemplate(
    string name, string[] checkIds, int flagBit, bool mustBeSet, string impactNote, IdentityKind[]? applyToKinds = null) : TemplateBase
{
    public override string Name => name;
    public override IReadOnlyList<string> CheckIds => checkIds;
    /// <summary>
    /// Null kinds become empty, which the base treats as any kind.
    /// </summary>
    public override IReadOnlyList<IdentityKind> AppliesTo => applyToKinds ?? [];

    /// <summary>Offered only while the flag is not yet in the wanted state.</summary>
    public override bool CanRemediate(Finding finding, ScanContext context) =>
        base.CanRemediate(finding, context) && Current(Sd.Target(context, finding).Get("userAccountControl")) is { } uac
        && ((uac & flagBit) != 0) != mustBeSet;

    public override ImpactAnalysis Preflight(Finding finding, ScanContext context)
    {
        var target = Sd.Target(context, finding);
        // An unreadable value previews as 0, though Changes writes nothing in that case.
        var before = Current(target.Get("userAccountControl")) ?? 0;
        return new ImpactAnalysis(ImpactState.Known, impactNote, "Directory attribute state (userAccountControl)",
            "Write userAccountControl on the object", "n/a",
            [$"userAccountControl {before.ToString(CultureInfo.InvariantCulture)} -> {Wanted(before).ToString(CultureInfo.InvariantCulture)} (0x{flagBit:X} {(mustBeSet ? "set" : "cleared")})"],
            context.Paths?.BlastRadius(target.Dn));
    }

    public override IReadOnlyList<LdapChange> Changes(Finding finding, ScanContext context)
    {
        var target = Sd.Target(context, finding);
        var raw = target.Get("userAccountControl");
        // Without a readable value there is nothing safe to write.
        if (Current(raw) is not { } before || Wanted(before) == before)
        {
            return [];
        }
        return [new LdapChange(target.Dn, "userAccountControl", ChangeOperation.Replace,
            [Wanted(before).ToString(CultureInfo.InvariantCulture)], [raw])];
    }

    /// <summary>
    /// With flag 0x2, setting turns 512 into 514 and clearing turns 514 into 512; Changes returns
    /// nothing when the result equals the input.
    /// </summary>
    private int Wanted(int uac) => mustBeSet ? uac | flagBit : uac & ~flagBit;

    /// <summary>
    /// Missing or non-integer text gives null.
    /// </summary>
    private static int? Current(string? raw) =>
        int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out var uac) ? uac : null;
}
