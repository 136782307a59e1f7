/*
 * Holds a two-row table of sixteen nullable integer settings, Value0_1 to Value0_8 and Value1_1 to
 * Value1_8, each tagged with a display name, an IntValueConverter and a default. Serialization can
 * be narrowed to changed values. A caller first hands PrepareFlexJsonSerialize a baseline
 * instance, which is stored, and each ShouldSerialize method then compares its property with the
 * baseline's. A property is written when there is no baseline, when the baseline's value is null,
 * or when the two values differ; matching values are left out.
 */
using System.ComponentModel;

namespace Flex.API.DataObjects.Settings;

using Attributes.Settings;
using Attributes.Settings.Helpers;
using Flex.API.Helpers.Settings;

/// <summary>
/// Implements IJsonSerialize for its own type, so the baseline passed in is another UpperResistance
/// and the comparisons run property by property against it.
/// </summary>
public class UpperResistance : IJsonSerialize<UpperResistance>
{
    /// <summary>
    /// Baseline set by PrepareFlexJsonSerialize; it stays null until a non-null baseline arrives,
    /// and while it is null every ShouldSerialize method returns true.
    /// </summary>
    private UpperResistance _other;


    /// <summary>
    /// Must run before serialization for the comparison to take effect. A null argument returns
    /// early and leaves any earlier baseline in place, so passing null does not clear it.
    /// EditorBrowsable only hides this and the ShouldSerialize methods from editor completion and
    /// does not change how they run.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void PrepareFlexJsonSerialize(UpperResistance other)
    {
        if (other == null)
            return;
        _other = other;
    }

    /// <summary>
    /// Follows the ShouldSerialize&lt;Property&gt; naming pattern that Json.NET honours. The
    /// null-conditional check covers both a missing baseline and a baseline whose value is null.
    /// Otherwise the lifted int? comparison decides: baseline 50 and current 50 give false, so
    /// Value0_1 is omitted, while current 60, or current null against 50, gives true.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue0_1()
    {
        if (_other?.Value0_1 == null)
            return true;
        return Value0_1 != _other.Value0_1;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue0_2()
    {
        if (_other?.Value0_2 == null)
            return true;

        return Value0_2 != _other.Value0_2;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue0_3()
    {
        if (_other?.Value0_3 == null)
            return true;

        return Value0_3 != _other.Value0_3;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue0_4()
    {
        if (_other?.Value0_4 == null)
            return true;

        return Value0_4 != _other.Value0_4;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue0_5()
    {
        if (_other?.Value0_5 == null)
            return true;
        return Value0_5 != _other.Value0_5;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue0_6()
    {
        if (_other?.Value0_6 == null)
            return true;

        return Value0_6 != _other.Value0_6;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue0_7()
    {
        if (_other?.Value0_7 == null)
            return true;

        return Value0_7 != _other.Value0_7;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue0_8()
    {
        if (_other?.Value0_8 == null)
            return true;
        return Value0_8 != _other.Value0_8;
    }

    /// <summary>
    /// The second row, Value1_1 to Value1_8, applies the same rule, each property checked only
    /// against the same-named baseline property and never against the first row.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue1_1()
    {
        if (_other?.Value1_1 == null)
            return true;
        return Value1_1 != _other.Value1_1;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue1_2()
    {
        if (_other?.Value1_2 == null)
            return true;

        return Value1_2 != _other.Value1_2;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue1_3()
    {
        if (_other?.Value1_3 == null)
            return true;

        return Value1_3 != _other.Value1_3;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue1_4()
    {
        if (_other?.Value1_4 == null)
            return true;

        return Value1_4 != _other.Value1_4;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue1_5()
    {
        if (_other?.Value1_5 == null)
            return true;
        return Value1_5 != _other.Value1_5;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue1_6()
    {
        if (_other?.Value1_6 == null)
            return true;

        return Value1_6 != _other.Value1_6;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue1_7()
    {
        if (_other?.Value1_7 == null)
            return true;

        return Value1_7 != _other.Value1_7;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue1_8()
    {
        // With baseline -3 and current -3 this returns false and Value1_8 is omitted; a current
        // value of 0 or null returns true.
        if (_other?.Value1_8 == null)
            return true;
        return Value1_8 != _other.Value1_8;
    }

    /// <summary>
    /// Nothing in this class assigns DefaultValue to the property, so a new instance holds null
    /// until the property is set.
    /// </summary>
    [Settings(ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Upper Resistance Value 0 1",
        DefaultValue = 50)]
    public int? Value0_1 { get; set; }

    [Settings(ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Upper Resistance Value 0 2",
        DefaultValue = 425)]
    public int? Value0_2 { get; set; }

    [Settings(ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Upper Resistance Value 0 3",
        DefaultValue = 575)]
    public int? Value0_3 { get; set; }

    [Settings(ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Upper Resistance Value 0 4",
        DefaultValue = 1800)]
    public int? Value0_4 { get; set; }

    [Settings(ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Upper Resistance Value 0 5",
        DefaultValue = 2200)]
    public int? Value0_5 { get; set; }

    [Settings(ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Upper Resistance Value 0 6",
        DefaultValue = 25000)]
    public int? Value0_6 { get; set; }

    /// <summary>
    /// Defaults need not be positive or ascending: Value0_7 and Value0_8 use -1 and -3 after the
    /// rising 50 to 25000 of the first six.
    /// </summary>
    [Settings(ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Upper Resistance Value 0 7",
        DefaultValue = -1)]
    public int? Value0_7 { get; set; }

    [Settings(ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Upper Resistance Value 0 8",
        DefaultValue = -3)]
    public int? Value0_8 { get; set; }

    /// <summary>
    /// The second row's defaults repeat the first row's in the same order: 50, 425, 575, 1800,
    /// 2200, 25000, -1 and -3.
    /// </summary>
    [Settings(ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Upper Resistance Value 1 1",
        DefaultValue = 50)]
    public int? Value1_1 { get; set; }

    [Settings(ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Upper Resistance Value 1 2",
        DefaultValue = 425)]
    public int? Value1_2 { get; set; }

    [Settings(ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Upper Resistance Value 1 3",
        DefaultValue = 575)]
    public int? Value1_3 { get; set; }

    [Settings(ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Upper Resistance Value 1 4",
        DefaultValue = 1800)]
    public int? Value1_4 { get; set; }

    [Settings(ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Upper Resistance Value 1 5",
        DefaultValue = 2200)]
    public int? Value1_5 { get; set; }

    [Settings(ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Upper Resistance Value 1 6",
        DefaultValue = 25000)]
    public int? Value1_6 { get; set; }

    [Settings(ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Upper Resistance Value 1 7",
        DefaultValue = -1)]
    public int? Value1_7 { get; set; }

    [Settings(ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Upper Resistance Value 1 8",
        DefaultValue = -3)]
    public int? Value1_8 { get; set; }
}
