/*
 * Holds a set of nullable integer alarm settings and lets Json.NET write only the ones that differ
 * from a baseline instance. A caller passes the baseline to PrepareFlexJsonSerialize, which keeps
 * it in a private field. During serialization, Json.NET calls the matching ShouldSerialize method
 * for each property, and each one compares the current value with the baseline's. If no baseline
 * was given, every property is written. The Station attribute on each property carries a display
 * name, a default of 128 and the converter used for the value.
 */
using System.ComponentModel;
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Flex.API.Helpers.Settings;
using Newtonsoft.Json;

namespace Flex.API.DataObjects.Settings.Station;

/// <summary>
/// Implements IJsonSerialize with itself as the type argument, so the baseline passed in is always
/// another AlarmAttribute.
/// </summary>
public class AlarmAttribute : IJsonSerialize<AlarmAttribute>
{
    /// <summary>
    /// Must be called before serializing, or no diffing happens. EditorBrowsable(Never) hides it
    /// from IntelliSense, as it does the ShouldSerialize methods.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void PrepareFlexJsonSerialize(AlarmAttribute other)
    {
        // A null argument leaves any earlier baseline in place rather than clearing it. A later
        // serialization therefore still diffs against the last non-null instance passed in.
        if (other == null)
        {
            return;
        }
        // The baseline is stored by reference. Changes made to that instance after this call also
        // change which properties get written.
        _other = other;
    }

    /// <summary>
    /// Json.NET finds methods named ShouldSerialize plus a property name and calls them to decide
    /// whether to write that property. With lifted nullable comparison and a baseline Val0 of 128,
    /// a current 128 gives false and the property is omitted, while a current 200 or null gives
    /// true and it is written. A null baseline value always writes it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeVal0()
    {
        return (_other == null) || (_other.Val0 == null) || (Val0 != _other.Val0);
    }
    /// <summary>
    /// Every ShouldSerialize method here applies the same three-way rule. A newly added property
    /// needs its own method of this form, or Json.NET writes it regardless of the baseline.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeVal2()
    {
        return (_other == null) || (_other.Val2 == null) || (Val2 != _other.Val2);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeVal3()
    {
        return (_other == null) || (_other.Val3 == null) || (Val3 != _other.Val3);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeVal4()
    {
        return (_other == null) || (_other.Val4 == null) || (Val4 != _other.Val4);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeVal5()
    {
        return (_other == null) || (_other.Val5 == null) || (Val5 != _other.Val5);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeVal6()
    {
        return (_other == null) || (_other.Val6 == null) || (Val6 != _other.Val6);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeVal7()
    {
        return (_other == null) || (_other.Val7 == null) || (Val7 != _other.Val7);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeVal8()
    {
        return (_other == null) || (_other.Val8 == null) || (Val8 != _other.Val8);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeVal9()
    {
        return (_other == null) || (_other.Val9 == null) || (Val9 != _other.Val9);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeVal10()
    {
        return (_other == null) || (_other.Val10 == null) || (Val10 != _other.Val10);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeVal11()
    {
        return (_other == null) || (_other.Val11 == null) || (Val11 != _other.Val11);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeVal12()
    {
        return (_other == null) || (_other.Val12 == null) || (Val12 != _other.Val12);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeVal13()
    {
        return (_other == null) || (_other.Val13 == null) || (Val13 != _other.Val13);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeVal14()
    {
        return (_other == null) || (_other.Val14 == null) || (Val14 != _other.Val14);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeVal15()
    {
        return (_other == null) || (_other.Val15 == null) || (Val15 != _other.Val15);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeVal16()
    {
        return (_other == null) || (_other.Val16 == null) || (Val16 != _other.Val16);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeVal17()
    {
        return (_other == null) || (_other.Val17 == null) || (Val17 != _other.Val17);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeVal18()
    {
        return (_other == null) || (_other.Val18 == null) || (Val18 != _other.Val18);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeVal19()
    {
        return (_other == null) || (_other.Val19 == null) || (Val19 != _other.Val19);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeVal20()
    {
        return (_other == null) || (_other.Val20 == null) || (Val20 != _other.Val20);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeVal21()
    {
        return (_other == null) || (_other.Val21 == null) || (Val21 != _other.Val21);
    }
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeVal22()
    {
        return (_other == null) || (_other.Val22 == null) || (Val22 != _other.Val22);
    }

    /// <summary>
    /// Null means no value is stored. The 128 in DefaultValue exists only in the attribute metadata
    /// and is never assigned to the property here, so a new instance starts with null.
    /// </summary>
    [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM ATTR 1", DefaultValue = 128)]
    public int? Val0 { get; set; }

    [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM ATTR 2", DefaultValue = 128)]
    public int? Val2 { get; set; }

    [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM ATTR 3", DefaultValue = 128)]
    public int? Val3 { get; set; }

    [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM ATTR 4", DefaultValue = 128)]
    public int? Val4 { get; set; }

    [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM ATTR 5", DefaultValue = 128)]
    public int? Val5 { get; set; }

    [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM ATTR 6", DefaultValue = 128)]
    public int? Val6 { get; set; }

    [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM ATTR 7", DefaultValue = 128)]
    public int? Val7 { get; set; }

    [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM ATTR 8", DefaultValue = 128)]
    public int? Val8 { get; set; }

    [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM ATTR 9", DefaultValue = 128)]
    public int? Val9 { get; set; }

    [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM ATTR 10", DefaultValue = 128)]
    public int? Val10 { get; set; }

    [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM ATTR 11", DefaultValue = 128)]
    public int? Val11 { get; set; }

    [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM ATTR 12", DefaultValue = 128)]
    public int? Val12 { get; set; }

    [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM ATTR 13", DefaultValue = 128)]
    public int? Val13 { get; set; }

    [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM ATTR 14", DefaultValue = 128)]
    public int? Val14 { get; set; }

    [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM ATTR 15", DefaultValue = 128)]
    public int? Val15 { get; set; }

    [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM ATTR 16", DefaultValue = 128)]
    public int? Val16 { get; set; }

    [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM ATTR 17", DefaultValue = 128)]
    public int? Val17 { get; set; }

    [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM ATTR 18", DefaultValue = 128)]
    public int? Val18 { get; set; }

    [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM ATTR 19", DefaultValue = 128)]
    public int? Val19 { get; set; }

    [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM ATTR 20", DefaultValue = 128)]
    public int? Val20 { get; set; }

    [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM ATTR 21", DefaultValue = 128)]
    public int? Val21 { get; set; }

    /// <summary>
    /// Json.NET pairs this property with ShouldSerializeVal22 purely by name. Renaming either one
    /// without the other makes the property always serialize.
    /// </summary>
    [Station(ValueConverter = typeof(IntValueConverter), Name = "ALARM ATTR 22", DefaultValue = 128)]
    public int? Val22 { get; set; }

    /// <summary>
    /// Holds the baseline set by PrepareFlexJsonSerialize and read by every ShouldSerialize method.
    /// It stays null until a non-null instance is passed in, and nothing in this class resets it
    /// afterwards.
    /// </summary>
    private AlarmAttribute _other;
}
