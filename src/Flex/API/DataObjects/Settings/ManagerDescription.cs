/*
 * Carries five threat description texts, each with a default from its settings attribute, and lets
 * the ones that match a baseline be skipped. PrepareFlexJsonSerialize must run first to set that
 * baseline. The five ShouldSerialize methods then each compare one description against it
 * independently. Without a baseline, every description is reported as needing output.
 */
using System.ComponentModel;
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Flex.API.Helpers.Settings;

namespace Flex.API.DataObjects.Settings;

/// <summary>
/// Descriptions of the threat
/// </summary>
public class ManagerDescription : IJsonSerialize<ManagerDescription>
{
    /// <summary>
    /// Reference to the comparison instance, read by all five ShouldSerialize methods; null means
    /// no comparison is made.
    /// </summary>
    private ManagerDescription? _other;

    /// <summary>
    /// Description 1
    /// </summary>
    [Flex.API.Attributes.Settings.Settings(ValueConverter = typeof(StringValueConverter), Name = "Situation Manager Description 1", DefaultValue = "Severe threat of terrorist attack")]
    public string? Description1 { get; set; }
    
    /// <summary>
    /// Description 2
    /// </summary>
    [Flex.API.Attributes.Settings.Settings(ValueConverter = typeof(StringValueConverter), Name = "Situation Manager Description 2", DefaultValue = "High threat of terrorist attack")]
    public string? Description2 { get; set; }
    
    /// <summary>
    /// Description 3
    /// </summary>
    [Flex.API.Attributes.Settings.Settings(ValueConverter = typeof(StringValueConverter), Name = "Situation Manager Description 3", DefaultValue = "Elevated threat of terrorist attack")]
    public string? Description3 { get; set; }
    
    /// <summary>
    /// Description 4
    /// </summary>
    [Flex.API.Attributes.Settings.Settings(ValueConverter = typeof(StringValueConverter), Name = "Situation Manager Description 4", DefaultValue = "Guarded threat of terrorist attack")]
    public string? Description4 { get; set; }
    
    /// <summary>
    /// Description 5
    /// </summary>
    [Flex.API.Attributes.Settings.Settings(ValueConverter = typeof(StringValueConverter), Name = "Situation Manager Description 5", DefaultValue = "Low threat of terrorist attack")]
    public string? Description5 { get; set; }

    /// <summary>
    /// preparing of the other instance to serialize
    /// </summary>
    /// <param name="other">instance to serialize</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void PrepareFlexJsonSerialize(ManagerDescription? other)
    {
        // Ignoring null keeps a previously set baseline, so passing null cannot reset the instance
        // to full output.
        if (other == null)
        {
            return;
        }

        // Only the reference is stored, so a baseline changed after this call is compared in its
        // changed state.
        _other = other;
    }

    /// <summary>
    /// property level control
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeDescription1()
    {
        // The null-conditional check covers both a missing baseline and a baseline whose
        // Description1 is null; either way the value is written.
        if (_other?.Description1 == null)
        {
            return true;
        }

        // Example: "Low threat of terrorist attack" both here and in the baseline gives false and
        // the property is omitted; any other text, or null here, gives true.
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
    
    /// <summary>
    /// property level control
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeDescription5()
    {
        // Same rule as the first four descriptions, applied to Description5.
        if (_other?.Description5 == null)
        {
            return true;
        }

        return Description5 != _other.Description5;
    }
}
