/*
 * Holds four text settings for the hardware section display and decides, per property, whether
 * each one needs writing out. A caller first passes a baseline instance to
 * PrepareFlexJsonSerialize. Each ShouldSerialize method then returns true only when the baseline
 * lacks that value or the two values differ, so unchanged values can be left out.
 */
using System.ComponentModel;
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Flex.API.Helpers.Settings;

namespace Flex.API.DataObjects.Settings;

/// <summary>
/// Description of the hardware section display
/// </summary>
public class HardwareDescription : IJsonSerialize<HardwareDescription>
{
    /// <summary>
    /// Baseline set by PrepareFlexJsonSerialize. It stays null until a non-null instance is passed,
    /// and while it is null every ShouldSerialize method returns true. The reference is held, not
    /// copied, so later edits to the baseline change the results.
    /// </summary>
    private HardwareDescription? _other;

    /// <summary>
    /// Description 1
    /// </summary>
    [Flex.API.Attributes.Settings.Settings(ValueConverter = typeof(StringValueConverter), Name = "HW Description 1", DefaultValue = " - %s")]
    public string? Description1 { get; set; }

    /// <summary>
    /// Description 2
    /// </summary>
    [Flex.API.Attributes.Settings.Settings(ValueConverter = typeof(StringValueConverter), Name = "HW Description 2", DefaultValue = " (%s")]
    public string? Description2 { get; set; }

    /// <summary>
    /// Description 3
    /// </summary>
    [Flex.API.Attributes.Settings.Settings(ValueConverter = typeof(StringValueConverter), Name = "HW Description 3", DefaultValue = ": %s")]
    public string? Description3 { get; set; }

    /// <summary>
    /// Description 4
    /// </summary>
    [Flex.API.Attributes.Settings.Settings(ValueConverter = typeof(StringValueConverter), Name = "HW Description 4", DefaultValue = " [%s]")]
    public string? Description4 { get; set; }

    /// <summary>
    /// preparing of the other instance to serialize
    /// </summary>
    /// <param name="other">instance to serialize</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void PrepareFlexJsonSerialize(HardwareDescription? other)
    {
        // A null argument leaves any earlier baseline in place rather than clearing it.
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
    public bool ShouldSerializeDescription1()
    {
        // With no baseline, or a baseline without this value, the property is always written.
        if (_other?.Description1 == null)
        {
            return true;
        }

        // String inequality compares contents: if both instances hold " - %s" this returns false
        // and the value is skipped, while a null value here against a set baseline returns true.
        return Description1 != _other.Description1;
    }
    
    /// <summary>
    /// property level control
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeDescription2()
    {
        if (_other?.Description2 == null)
        {
            return true;
        }

        return Description2 != _other.Description2;
    }
    
    /// <summary>
    /// property level control
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeDescription3()
    {
        if (_other?.Description3 == null)
        {
            return true;
        }

        return Description3 != _other.Description3;
    }
    
    /// <summary>
    /// property level control
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeDescription4()
    {
        if (_other?.Description4 == null)
        {
            return true;
        }

        return Description4 != _other.Description4;
    }
}
