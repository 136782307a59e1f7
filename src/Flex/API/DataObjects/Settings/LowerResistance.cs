using System.ComponentModel;
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Flex.API.Helpers.Settings;

namespace Flex.API.DataObjects.Settings;

/// <summary>
/// Sensors or GPI input - lower resistance definition
/// </summary>
public class LowerResistance : IJsonSerialize<LowerResistance>
{
    /// <summary>
    /// Reference instance for the ShouldSerialize methods below. It is stored as given, not copied.
    /// Rows 0 and 1 carry the same eight defaults, yet each of the sixteen values is compared and
    /// written on its own.
    /// </summary>
    private LowerResistance? _other;
    /// <summary>
    /// Input Conversion Table Lower Resistance Value 0 1
    /// </summary>
    [Flex.API.Attributes.Settings.Settings
    (
        ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Lower Resistance Value 0 1",
        DefaultValue = -2
    )]
    public int? Value0_1 { get; set; }

    /// <summary>
    /// Input Conversion Table Lower Resistance Value 0 2
    /// </summary>
    [Flex.API.Attributes.Settings.Settings
    (
        ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Lower Resistance Value 0 2",
        DefaultValue = 50
    )]
    public int? Value0_2 { get; set; }

    /// <summary>
    /// Input Conversion Table Lower Resistance Value 0 3
    /// </summary>
    [Flex.API.Attributes.Settings.Settings
    (
        ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Lower Resistance Value 0 3",
        DefaultValue = 425
    )]
    public int? Value0_3 { get; set; }

    /// <summary>
    /// Input Conversion Table Lower Resistance Value 0 4
    /// </summary>
    [Flex.API.Attributes.Settings.Settings
    (
        ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Lower Resistance Value 0 4",
        DefaultValue = 575
    )]
    public int? Value0_4 { get; set; }

    /// <summary>
    /// Input Conversion Table Lower Resistance Value 0 5
    /// </summary>
    [Flex.API.Attributes.Settings.Settings
    (
        ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Lower Resistance Value 0 5",
        DefaultValue = 1800
    )]
    public int? Value0_5 { get; set; }

    /// <summary>
    /// Input Conversion Table Lower Resistance Value 0 6
    /// </summary>
    [Flex.API.Attributes.Settings.Settings
    (
        ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Lower Resistance Value 0 6",
        DefaultValue = 2200
    )]
    public int? Value0_6 { get; set; }

    /// <summary>
    /// Input Conversion Table Lower Resistance Value 0 7
    /// </summary>
    [Flex.API.Attributes.Settings.Settings
    (
        ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Lower Resistance Value 0 7",
        DefaultValue = 2500
    )]
    public int? Value0_7 { get; set; }

    /// <summary>
    /// Input Conversion Table Lower Resistance Value 0 8
    /// </summary>
    [Flex.API.Attributes.Settings.Settings
    (
        ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Lower Resistance Value 0 8",
        DefaultValue = -4
    )]
    public int? Value0_8 { get; set; }

    /// <summary>
    /// Input Conversion Table Lower Resistance Value 1 1
    /// </summary>
    [Flex.API.Attributes.Settings.Settings
    (
        ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Lower Resistance Value 1 1",
        DefaultValue = -2
    )]
    public int? Value1_1 { get; set; }

    /// <summary>
    /// Input Conversion Table Lower Resistance Value 1 2
    /// </summary>
    [Flex.API.Attributes.Settings.Settings
    (
        ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Lower Resistance Value 1 2",
        DefaultValue = 50
    )]
    public int? Value1_2 { get; set; }

    /// <summary>
    /// Input Conversion Table Lower Resistance Value 1 3
    /// </summary>
    [Flex.API.Attributes.Settings.Settings
    (
        ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Lower Resistance Value 1 3",
        DefaultValue = 425
    )]
    public int? Value1_3 { get; set; }

    /// <summary>
    /// Input Conversion Table Lower Resistance Value 1 4
    /// </summary>
    [Flex.API.Attributes.Settings.Settings
    (
        ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Lower Resistance Value 1 4",
        DefaultValue = 575
    )]
    public int? Value1_4 { get; set; }


    /// <summary>
    /// Input Conversion Table Lower Resistance Value 1 5
    /// </summary>
    [Flex.API.Attributes.Settings.Settings
    (
        ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Lower Resistance Value 1 5",
        DefaultValue = 1800
    )]
    public int? Value1_5 { get; set; }

    /// <summary>
    /// Input Conversion Table Lower Resistance Value 1 6
    /// </summary>
    [Flex.API.Attributes.Settings.Settings
    (
        ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Lower Resistance Value 1 6",
        DefaultValue = 2200
    )]
    public int? Value1_6 { get; set; }

    /// <summary>
    /// Input Conversion Table Lower Resistance Value 1 7
    /// </summary>
    [Flex.API.Attributes.Settings.Settings
    (
        ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Lower Resistance Value 1 7",
        DefaultValue = 2500
    )]
    public int? Value1_7 { get; set; }

    /// <summary>
    /// Input Conversion Table Lower Resistance Value 1 8
    /// </summary>
    [Flex.API.Attributes.Settings.Settings
    (
        ValueConverter = typeof(IntValueConverter),
        Name = "Input Conversion Table Lower Resistance Value 1 8",
        DefaultValue = -4
    )]
    public int? Value1_8 { get; set; }

    /// <summary>
    /// preparing of the other instance to serialize
    /// </summary>
    /// <param name="other">instance to serialize</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void PrepareFlexJsonSerialize(LowerResistance? other)
    {
        // A null argument leaves any earlier reference in place. Before the first non-null call,
        // every value is written.
        if (other == null)
        {
            return;
        }

        _other = other;
    }

    /// <summary>
    /// property level control
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue0_1()
    {
        // Json.NET calls this by name for Value0_1. Renaming the property without renaming the
        // method makes the value always written. A missing reference or a null reference value
        // also means it is always written.
        if (_other?.Value0_1 == null)
        {
            return true;
        }

        // With the reference at the default -2, a Value0_1 of -2 is omitted, 0 is written, and
        // null is written as null.
        return Value0_1 != _other.Value0_1;
    }

    /// <summary>
    /// property level control
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue0_2()
    {
        if (_other?.Value0_2 == null)
        {
            return true;
        }

        // With the reference at 50, a Value0_2 of 50 is omitted and 60 is written.
        return Value0_2 != _other.Value0_2;
    }

    /// <summary>
    /// property level control
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue0_3()
    {
        if (_other?.Value0_3 == null)
        {
            return true;
        }

        // With the reference at 425, a Value0_3 of 425 is omitted and 430 is written.
        return Value0_3 != _other.Value0_3;
    }

    /// <summary>
    /// property level control
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue0_4()
    {
        if (_other?.Value0_4 == null)
        {
            return true;
        }

        // Only exact equality suppresses output: a reference of 575 against 576 is still written.
        return Value0_4 != _other.Value0_4;
    }

    /// <summary>
    /// property level control
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue0_5()
    {
        if (_other?.Value0_5 == null)
        {
            return true;
        }

        // With the reference at 1800, a Value0_5 of 1800 is omitted and a null Value0_5 is
        // written.
        return Value0_5 != _other.Value0_5;
    }

    /// <summary>
    /// property level control
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue0_6()
    {
        if (_other?.Value0_6 == null)
        {
            return true;
        }

        return Value0_6 != _other.Value0_6;
    }

    /// <summary>
    /// property level control
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue0_7()
    {
        if (_other?.Value0_7 == null)
        {
            return true;
        }

        return Value0_7 != _other.Value0_7;
    }

    /// <summary>
    /// property level control
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue0_8()
    {
        if (_other?.Value0_8 == null)
        {
            return true;
        }

        // With the reference at -4, a Value0_8 of -4 is omitted and 4 is written, since the sign
        // counts.
        return Value0_8 != _other.Value0_8;
    }

    /// <summary>
    /// property level control
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue1_1()
    {
        // Row 1 is checked against row 1 of the reference only. A Value0_1 change does not make
        // Value1_1 written.
        if (_other?.Value1_1 == null)
        {
            return true;
        }

        // With the reference at -2, a Value1_1 of -2 is omitted and -3 is written.
        return Value1_1 != _other.Value1_1;
    }

    /// <summary>
    /// property level control
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue1_2()
    {
        if (_other?.Value1_2 == null)
        {
            return true;
        }

        return Value1_2 != _other.Value1_2;
    }

    /// <summary>
    /// property level control
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue1_3()
    {
        if (_other?.Value1_3 == null)
        {
            return true;
        }

        return Value1_3 != _other.Value1_3;
    }

    /// <summary>
    /// property level control
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue1_4()
    {
        if (_other?.Value1_4 == null)
        {
            return true;
        }

        // With the reference at 575, a Value1_4 of 575 is omitted and 500 is written.
        return Value1_4 != _other.Value1_4;
    }

    /// <summary>
    /// property level control
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue1_5()
    {
        if (_other?.Value1_5 == null)
        {
            return true;
        }

        return Value1_5 != _other.Value1_5;
    }

    /// <summary>
    /// property level control
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue1_6()
    {
        if (_other?.Value1_6 == null)
        {
            return true;
        }

        return Value1_6 != _other.Value1_6;
    }

    /// <summary>
    /// property level control
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue1_7()
    {
        if (_other?.Value1_7 == null)
        {
            return true;
        }

        return Value1_7 != _other.Value1_7;
    }

    /// <summary>
    /// property level control
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeValue1_8()
    {
        if (_other?.Value1_8 == null)
        {
            return true;
        }

        // With the reference at -4, a Value1_8 of -4 is omitted. Null against -4 is written as
        // null.
        return Value1_8 != _other.Value1_8;
    }
}
