using System.ComponentModel;
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Flex.API.Helpers.Settings;

namespace Flex.API.DataObjects.Settings;

/// <summary>
/// Settings for issue code settings
/// </summary>
public class IssueCode : IJsonSerialize<IssueCode>
{
    /// <summary>
    /// Reference instance for the ShouldSerialize methods. A null passed to
    /// PrepareFlexJsonSerialize leaves an earlier reference in place.
    /// </summary>
    private IssueCode? _other;
    
    /// <summary>
    /// Minimum
    /// </summary>
    [Flex.API.Attributes.Settings.Settings(ValueConverter = typeof(IntValueConverter), Name = "IssueCodeSettings Min", DefaultValue = 0)]
    public int? Min { get; set; }
    
    /// <summary>
    /// Maximum
    /// </summary>
    [Flex.API.Attributes.Settings.Settings(ValueConverter = typeof(IntValueConverter), Name = "IssueCodeSettings Max", DefaultValue = 0)]
    public int? Max { get; set; }
    
    /// <summary>
    /// Auto
    /// </summary>
    [Flex.API.Attributes.Settings.Settings(ValueConverter = typeof(BoolValueConverter), Name = "IssueCodeSettings Auto", DefaultValue = false)]
    public bool? Auto { get; set; }
    
    
    /// <summary>
    /// preparing of the other instance to serialize
    /// </summary>
    /// <param name="other">instance to serialize</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void PrepareFlexJsonSerialize(IssueCode? other)
    {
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
    public bool ShouldSerializeMin()
    {
        if (_other?.Min == null)
        {
            return true;
        }

        // Lifted comparison on int?. Against a reference Min of 0, a Min of 0 is omitted, 5 is
        // written, and null is written as null.
        return Min != _other.Min;
    }

    /// <summary>
    /// property level control
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeMax()
    {
        if (_other?.Max == null)
        {
            return true;
        }

        return Max != _other.Max;
    }

    /// <summary>
    /// property level control
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeAuto()
    {
        if (_other?.Auto == null)
        {
            return true;
        }

        // A null Auto against a reference of false counts as different and is written.
        return Auto != _other.Auto;
    }
}
