/*
 * Carries sixteen nullable integer station settings keyed AG_FG_TROUBLE_PRI0 to
 * AG_FG_TROUBLE_PRI15, each read through IntValueConverter with the SettingsConstants.Rgb0x0x128
 * default. Output is filtered against a baseline object. PrepareFlexJsonSerialize records the
 * baseline, and then the per-property ShouldSerialize methods decide, one at a time, whether a
 * value differs enough from that baseline to be written. The baseline must be supplied before
 * serialization starts, or every property is treated as changed.
 */
using System.ComponentModel;
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Flex.API.Helpers.Settings;
using Flex.API.DataObjects.Settings.Helpers;

namespace Flex.API.DataObjects.Settings.Station;

public class ForegroundTrouble : IJsonSerialize<ForegroundTrouble>
{
    /// <summary>
    /// Reference to the comparison instance. It is read-only in practice, since nothing here writes
    /// to its properties, and it is null until a non-null baseline is passed in.
    /// </summary>
    private ForegroundTrouble Other;

    /// <summary>
    /// Stores the baseline for later ShouldSerialize calls. Calling it again with a different
    /// instance switches the comparison target.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void PrepareFlexJsonSerialize(ForegroundTrouble other)
    {
        // A null baseline is ignored rather than stored, so a baseline from an earlier call
        // survives a later null call.
        if (other is null)
        {
            return;
        }

        // Only the reference is kept, so later changes to the baseline's properties affect the
        // next ShouldSerialize results.
        Other = other;
    }

    /// <summary>
    /// Reports PRI0 as worth writing whenever the comparison cannot suppress it. Suppression needs
    /// three things: a baseline exists, the baseline's PRI0 is non-null, and the two values are
    /// equal. With this PRI0 = 3 and the baseline's = 3, the result is false.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializePRI0()
    {
        // Because != on int? treats null and a number as unequal, clearing PRI0 to null when the
        // baseline holds 3 still yields true.
        return Other == null || Other.PRI0 == null || PRI0 != Other.PRI0;
    }

    /// <summary>
    /// Each remaining method applies the same three-part test to its own numbered property.
    /// Renaming a property without renaming its method silently drops the filtering.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializePRI1()
    {
        return Other == null || Other.PRI1 == null || PRI1 != Other.PRI1;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializePRI2()
    {
        return Other == null || Other.PRI2 == null || PRI2 != Other.PRI2;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializePRI3()
    {
        return Other == null || Other.PRI3 == null || PRI3 != Other.PRI3;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializePRI4()
    {
        return Other == null || Other.PRI4 == null || PRI4 != Other.PRI4;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializePRI5()
    {
        return Other == null || Other.PRI5 == null || PRI5 != Other.PRI5;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializePRI6()
    {
        return Other == null || Other.PRI6 == null || PRI6 != Other.PRI6;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializePRI7()
    {
        return Other == null || Other.PRI7 == null || PRI7 != Other.PRI7;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializePRI8()
    {
        return Other == null || Other.PRI8 == null || PRI8 != Other.PRI8;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializePRI9()
    {
        return Other == null || Other.PRI9 == null || PRI9 != Other.PRI9;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializePRI10()
    {
        return Other == null || Other.PRI10 == null || PRI10 != Other.PRI10;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializePRI11()
    {
        return Other == null || Other.PRI11 == null || PRI11 != Other.PRI11;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializePRI12()
    {
        return Other == null || Other.PRI12 == null || PRI12 != Other.PRI12;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializePRI13()
    {
        return Other == null || Other.PRI13 == null || PRI13 != Other.PRI13;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializePRI14()
    {
        return Other == null || Other.PRI14 == null || PRI14 != Other.PRI14;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializePRI15()
    {
        return Other == null || Other.PRI15 == null || PRI15 != Other.PRI15;
    }

    /// <summary>
    /// All sixteen properties share the SettingsConstants.Rgb0x0x128 default, unlike the foreground
    /// clear settings, which use -1.
    /// </summary>
    [Station(Name = "AG_FG_TROUBLE_PRI0", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb0x0x128)]
    public int? PRI0 { get; set; }

    [Station(Name = "AG_FG_TROUBLE_PRI1", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb0x0x128)]
    public int? PRI1 { get; set; }

    [Station(Name = "AG_FG_TROUBLE_PRI2", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb0x0x128)]
    public int? PRI2 { get; set; }

    [Station(Name = "AG_FG_TROUBLE_PRI3", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb0x0x128)]
    public int? PRI3 { get; set; }

    [Station(Name = "AG_FG_TROUBLE_PRI4", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb0x0x128)]
    public int? PRI4 { get; set; }

    [Station(Name = "AG_FG_TROUBLE_PRI5", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb0x0x128)]
    public int? PRI5 { get; set; }

    [Station(Name = "AG_FG_TROUBLE_PRI6", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb0x0x128)]
    public int? PRI6 { get; set; }

    [Station(Name = "AG_FG_TROUBLE_PRI7", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb0x0x128)]
    public int? PRI7 { get; set; }

    [Station(Name = "AG_FG_TROUBLE_PRI8", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb0x0x128)]
    public int? PRI8 { get; set; }

    [Station(Name = "AG_FG_TROUBLE_PRI9", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb0x0x128)]
    public int? PRI9 { get; set; }

    [Station(Name = "AG_FG_TROUBLE_PRI10", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb0x0x128)]
    public int? PRI10 { get; set; }

    [Station(Name = "AG_FG_TROUBLE_PRI11", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb0x0x128)]
    public int? PRI11 { get; set; }

    [Station(Name = "AG_FG_TROUBLE_PRI12", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb0x0x128)]
    public int? PRI12 { get; set; }

    [Station(Name = "AG_FG_TROUBLE_PRI13", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb0x0x128)]
    public int? PRI13 { get; set; }

    [Station(Name = "AG_FG_TROUBLE_PRI14", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb0x0x128)]
    public int? PRI14 { get; set; }

    /// <summary>
    /// Last key in the series; the suffix on each Name equals the property's number.
    /// </summary>
    [Station(Name = "AG_FG_TROUBLE_PRI15", ValueConverter = typeof(IntValueConverter), DefaultValue = SettingsConstants.Rgb0x0x128)]
    public int? PRI15 { get; set; }
}
