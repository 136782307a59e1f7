/*
 * Holds sixteen nullable integer station settings, PRI0 through PRI15, each bound by a Station
 * attribute to an AG_FG_CLEAR_PRI key, converted by IntValueConverter and declared with a default
 * of -1. Serialization works against a baseline. A caller first passes another instance to
 * PrepareFlexJsonSerialize. Each ShouldSerializePRIn method then compares its property with the
 * baseline's, so only values that differ from it, or that the baseline lacks, are reported for
 * output. With no baseline, every property is reported.
 */
using System.ComponentModel;
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Flex.API.Helpers.Settings;

namespace Flex.API.DataObjects.Settings.Station;

public class ForegroundClear : IJsonSerialize<ForegroundClear>
{
    /// <summary>
    /// Baseline set by PrepareFlexJsonSerialize. The ShouldSerialize methods only read it, and it
    /// stays null until a non-null baseline is supplied.
    /// </summary>
    private ForegroundClear Other;

    /// <summary>
    /// Must run before serialization for any property to be skipped. Like every method here, it is
    /// hidden from IntelliSense by EditorBrowsable.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void PrepareFlexJsonSerialize(ForegroundClear other)
    {
        // A null argument returns early and leaves any earlier baseline in place, so this method
        // can replace a baseline but cannot clear one.
        if (other is null)
        {
            return;
        }

        Other = other;
    }

    /// <summary>
    /// Returns true, meaning include PRI0, unless there is a baseline, its PRI0 has a value, and
    /// this PRI0 equals it. For example, 5 against a baseline of 5 gives false and PRI0 is skipped,
    /// while 7 against 5 gives true.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializePRI0()
    {
        // The comparison is on lifted nullable ints, so a null here against a baseline of 5 counts
        // as different and yields true. A null baseline value yields true whatever this instance
        // holds.
        return Other == null || Other.PRI0 == null || PRI0 != Other.PRI0;
    }

    /// <summary>
    /// PRI1 to PRI15 repeat the PRI0 rule, each for its own property. A new property gets the same
    /// filtering only if a method named ShouldSerialize plus its exact property name is added.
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
    /// Each property maps to the station key in its Name with -1 as the declared default. Null
    /// means this instance carries no value for that key.
    /// </summary>
    [Station(Name = "AG_FG_CLEAR_PRI0", ValueConverter = typeof(IntValueConverter), DefaultValue = -1)]
    public int? PRI0 { get; set; }

    [Station(Name = "AG_FG_CLEAR_PRI1", ValueConverter = typeof(IntValueConverter), DefaultValue = -1)]
    public int? PRI1 { get; set; }

    [Station(Name = "AG_FG_CLEAR_PRI2", ValueConverter = typeof(IntValueConverter), DefaultValue = -1)]
    public int? PRI2 { get; set; }

    [Station(Name = "AG_FG_CLEAR_PRI3", ValueConverter = typeof(IntValueConverter), DefaultValue = -1)]
    public int? PRI3 { get; set; }

    [Station(Name = "AG_FG_CLEAR_PRI4", ValueConverter = typeof(IntValueConverter), DefaultValue = -1)]
    public int? PRI4 { get; set; }

    [Station(Name = "AG_FG_CLEAR_PRI5", ValueConverter = typeof(IntValueConverter), DefaultValue = -1)]
    public int? PRI5 { get; set; }

    [Station(Name = "AG_FG_CLEAR_PRI6", ValueConverter = typeof(IntValueConverter), DefaultValue = -1)]
    public int? PRI6 { get; set; }

    [Station(Name = "AG_FG_CLEAR_PRI7", ValueConverter = typeof(IntValueConverter), DefaultValue = -1)]
    public int? PRI7 { get; set; }

    [Station(Name = "AG_FG_CLEAR_PRI8", ValueConverter = typeof(IntValueConverter), DefaultValue = -1)]
    public int? PRI8 { get; set; }

    [Station(Name = "AG_FG_CLEAR_PRI9", ValueConverter = typeof(IntValueConverter), DefaultValue = -1)]
    public int? PRI9 { get; set; }

    [Station(Name = "AG_FG_CLEAR_PRI10", ValueConverter = typeof(IntValueConverter), DefaultValue = -1)]
    public int? PRI10 { get; set; }

    [Station(Name = "AG_FG_CLEAR_PRI11", ValueConverter = typeof(IntValueConverter), DefaultValue = -1)]
    public int? PRI11 { get; set; }

    [Station(Name = "AG_FG_CLEAR_PRI12", ValueConverter = typeof(IntValueConverter), DefaultValue = -1)]
    public int? PRI12 { get; set; }

    [Station(Name = "AG_FG_CLEAR_PRI13", ValueConverter = typeof(IntValueConverter), DefaultValue = -1)]
    public int? PRI13 { get; set; }

    [Station(Name = "AG_FG_CLEAR_PRI14", ValueConverter = typeof(IntValueConverter), DefaultValue = -1)]
    public int? PRI14 { get; set; }

    /// <summary>
    /// Key suffixes match property numbers, so PRI15 ends a gap-free range from 0 to 15.
    /// </summary>
    [Station(Name = "AG_FG_CLEAR_PRI15", ValueConverter = typeof(IntValueConverter), DefaultValue = -1)]
    public int? PRI15 { get; set; }
}
