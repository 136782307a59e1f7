/*
 * Holds sixteen nullable integer settings in two groups of eight, each tagged with a display name,
 * a default value and an integer converter for the settings machinery. Before serialization a
 * caller can pass another instance to PrepareFlexJsonSerialize. The per-property ShouldSerialize
 * methods then compare against that baseline so that only values differing from it are written.
 * Without a baseline, or where the baseline's value is null, the property is written. All sixteen
 * checks share one private reference, so the baseline must be set before the serializer runs.
 */
using System.ComponentModel;

using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Flex.API.Helpers.Settings;

namespace Flex.API.DataObjects.Settings;

public class StatusCode : IJsonSerialize<StatusCode>
{
    /// <summary>
    /// Baseline instance read by every ShouldSerialize method; while it is null there is nothing to
    /// compare against, so all properties serialize.
    /// </summary>
    private StatusCode _other;

    /// <summary>
    /// Stores the baseline for later ShouldSerialize calls, and is hidden from IntelliSense. Only
    /// the reference is kept, so later edits to the baseline instance change which properties are
    /// emitted.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void PrepareFlexJsonSerialize(StatusCode other)
    {
        // A null argument leaves any previously stored baseline in place rather than clearing it.
        if (other == null)
        {
            return;
        }
        _other = other;
    }

    /// <summary>
    /// Follows the ShouldSerialize&lt;Property&gt; naming pattern that serializers such as Json.NET
    /// and designer tooling look for when deciding whether to emit a property. Example: the
    /// baseline's Code0_1 is 3; a value of 3 returns false and is omitted, while 4 or null returns
    /// true.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeCode0_1()
    {
        // With no baseline, or a baseline holding no value here, there is nothing to match, so the
        // property is written.
        if (_other == null || !_other.Code0_1.HasValue)
        {
            return true;
        }
        // Lifted nullable inequality: null compared with a baseline value counts as different, so
        // a cleared setting is still written.
        return Code0_1 != _other.Code0_1;
    }

    /// <summary>
    /// Same rule as Code0_1, applied to Code0_2 against the baseline's Code0_2.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeCode0_2()
    {
        if (_other == null || !_other.Code0_2.HasValue)
        {
            return true;
        }
        return Code0_2 != _other.Code0_2;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeCode0_3()
    {
        if (_other == null || !_other.Code0_3.HasValue)
        {
            return true;
        }
        return Code0_3 != _other.Code0_3;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeCode0_4()
    {
        if (_other == null || !_other.Code0_4.HasValue)
        {
            return true;
        }
        return Code0_4 != _other.Code0_4;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeCode0_5()
    {
        if (_other == null || !_other.Code0_5.HasValue)
        {
            return true;
        }
        return Code0_5 != _other.Code0_5;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeCode0_6()
    {
        if (_other == null || !_other.Code0_6.HasValue)
        {
            return true;
        }
        return Code0_6 != _other.Code0_6;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeCode0_7()
    {
        if (_other == null || !_other.Code0_7.HasValue)
        {
            return true;
        }
        return Code0_7 != _other.Code0_7;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeCode0_8()
    {
        if (_other == null || !_other.Code0_8.HasValue)
        {
            return true;
        }
        return Code0_8 != _other.Code0_8;
    }

    /// <summary>
    /// The second group of eight checks mirrors the first, each property compared only with its own
    /// counterpart on the baseline.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeCode1_1()
    {
        if (_other == null || !_other.Code1_1.HasValue)
        {
            return true;
        }
        return Code1_1 != _other.Code1_1;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeCode1_2()
    {
        if (_other == null || !_other.Code1_2.HasValue)
        {
            return true;
        }
        return Code1_2 != _other.Code1_2;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeCode1_3()
    {
        if (_other == null || !_other.Code1_3.HasValue)
        {
            return true;
        }
        return Code1_3 != _other.Code1_3;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeCode1_4()
    {
        if (_other == null || !_other.Code1_4.HasValue)
        {
            return true;
        }
        return Code1_4 != _other.Code1_4;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeCode1_5()
    {
        if (_other == null || !_other.Code1_5.HasValue)
        {
            return true;
        }
        return Code1_5 != _other.Code1_5;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeCode1_6()
    {
        if (_other == null || !_other.Code1_6.HasValue)
        {
            return true;
        }
        return Code1_6 != _other.Code1_6;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeCode1_7()
    {
        if (_other == null || !_other.Code1_7.HasValue)
        {
            return true;
        }
        return Code1_7 != _other.Code1_7;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeCode1_8()
    {
        if (_other == null || !_other.Code1_8.HasValue)
        {
            return true;
        }
        return Code1_8 != _other.Code1_8;
    }

    /// <summary>
    /// Each setting is nullable so that an unset value can be told apart from an explicit zero.
    /// DefaultValue is declared only on the attribute; the property has no initializer, so a newly
    /// constructed instance holds null.
    /// </summary>
    [Settings(Name = "Input Conversion Table Status Code 0 1",
              DefaultValue = 3,
              ValueConverter = typeof(IntValueConverter))]
    public int? Code0_1 { get; set; }
    [Settings(Name = "Input Conversion Table Status Code 0 2",
              DefaultValue = 5,
              ValueConverter = typeof(IntValueConverter))]
    public int? Code0_2 { get; set; }
    [Settings(Name = "Input Conversion Table Status Code 0 3",
              DefaultValue = 0,
              ValueConverter = typeof(IntValueConverter))]
    public int? Code0_3 { get; set; }
    [Settings(Name = "Input Conversion Table Status Code 0 4",
              DefaultValue = 5,
              ValueConverter = typeof(IntValueConverter))]
    public int? Code0_4 { get; set; }
    [Settings(Name = "Input Conversion Table Status Code 0 5",
              DefaultValue = 1,
              ValueConverter = typeof(IntValueConverter))]
    public int? Code0_5 { get; set; }
    [Settings(Name = "Input Conversion Table Status Code 0 6",
              DefaultValue = 5,
              ValueConverter = typeof(IntValueConverter))]
    public int? Code0_6 { get; set; }
    [Settings(Name = "Input Conversion Table Status Code 0 7",
              DefaultValue = 4,
              ValueConverter = typeof(IntValueConverter))]
    public int? Code0_7 { get; set; }
    [Settings(Name = "Input Conversion Table Status Code 0 8",
              DefaultValue = 2,
              ValueConverter = typeof(IntValueConverter))]
    public int? Code0_8 { get; set; }
    /// <summary>
    /// The second group repeats the first group's defaults except at positions 3 and 5, where the
    /// values 0 and 1 are swapped.
    /// </summary>
    [Settings(Name = "Input Conversion Table Status Code 1 1",
              DefaultValue = 3,
              ValueConverter = typeof(IntValueConverter))]
    public int? Code1_1 { get; set; }
    [Settings(Name = "Input Conversion Table Status Code 1 2",
              DefaultValue = 5,
              ValueConverter = typeof(IntValueConverter))]
    public int? Code1_2 { get; set; }
    [Settings(Name = "Input Conversion Table Status Code 1 3",
              DefaultValue = 1,
              ValueConverter = typeof(IntValueConverter))]
    public int? Code1_3 { get; set; }
    [Settings(Name = "Input Conversion Table Status Code 1 4",
              DefaultValue = 5,
              ValueConverter = typeof(IntValueConverter))]
    public int? Code1_4 { get; set; }
    [Settings(Name = "Input Conversion Table Status Code 1 5",
              DefaultValue = 0,
              ValueConverter = typeof(IntValueConverter))]
    public int? Code1_5 { get; set; }
    [Settings(Name = "Input Conversion Table Status Code 1 6",
              DefaultValue = 5,
              ValueConverter = typeof(IntValueConverter))]
    public int? Code1_6 { get; set; }
    [Settings(Name = "Input Conversion Table Status Code 1 7",
              DefaultValue = 4,
              ValueConverter = typeof(IntValueConverter))]
    public int? Code1_7 { get; set; }
    /// <summary>
    /// A further setting added after this one also needs its own ShouldSerialize method; without
    /// one, the baseline comparison does not apply to it.
    /// </summary>
    [Settings(Name = "Input Conversion Table Status Code 1 8",
              DefaultValue = 2,
              ValueConverter = typeof(IntValueConverter))]
    public int? Code1_8 { get; set; }
}
