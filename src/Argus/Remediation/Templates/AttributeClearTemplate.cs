using System.Globalization;
using Argus.Core.Checks;
using Argus.Core.Model;
using Argus.Core.Snapshots;
using Argus.Remediation.Guards;
using Argus.Remediation.Model;

namespace Argus.Remediation.Templates;

/// <summary>
/// Clears one attribute (all values). The prior values travel as before-values; a descriptor-valued
/// attribute travels as base64 binary.
/// </summary>
public sealed class AttributeClearTemplate(
    string name, string[] checkIds, string attribute, Reversibility reversibility, string impactNote, bool requireKnownValues = false) : TemplateBase
{
    public override string Name => name;
    public override IReadOnlyList<string> CheckIds => checkIds;
    public override Reversibility Reversibility => reversibility;

    /// <summary>
    /// Offered when the attribute is present; with <c>requireKnownValues</c> only when its values
    /// could be read, so the clear can be rolled back.
    /// </summary>
    public override bool CanRemediate(Finding finding, ScanContext context)
    {
        if (!base.CanRemediate(finding, context))
        {
            return false;
        }
        var target = Sd.Target(context, finding);
        return target.Has(attribute) && (!requireKnownValues || Before(target).Values.Count > 0);
    }

    public override ImpactAnalysis Preflight(Finding finding, ScanContext context)
    {
        var target = Sd.Target(context, finding);
        var (values, binary) = Before(target);
        return new ImpactAnalysis(ImpactState.Known, impactNote, "Directory attribute state", "Write on the attribute", "n/a",
            [$"clear {attribute} ({values.Count.ToString(CultureInfo.InvariantCulture)} value(s){(binary ? ", security descriptor" : string.Empty)})",
             .. binary ? [] : values.Select(v => "value: " + v)],
            context.Paths?.BlastRadius(target.Dn));
    }

    public override IReadOnlyList<LdapChange> Changes(Finding finding, ScanContext context)
    {
        var target = Sd.Target(context, finding);
        var (values, binary) = Before(target);
        // A Delete without values removes the whole attribute.
        return target.Has(attribute)
            ? [new LdapChange(target.Dn, attribute, ChangeOperation.Delete, [], values, BinarySd: binary)]
            : [];
    }

    private (IReadOnlyList<string> Values, bool Binary) Before(DirectoryObject target)
    {
        var values = target.GetAll(attribute);
        if (values.Count > 0)
        {
            return (values, false);
        }
        return target.SdAttributes.TryGetValue(attribute, out var sd) ? ([Sd.ToBase64(sd)], true) : ([], false);
    }
}
