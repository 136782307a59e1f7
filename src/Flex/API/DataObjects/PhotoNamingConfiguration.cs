using System.ComponentModel;
using Flex.API.Helpers.Settings;
using Flex.Common;

namespace Flex.API.DataObjects;

/// <summary>
/// Configurations for the photo name format when a photo needs to be added to the file system
/// </summary>
public class PhotoNamingConfiguration : IJsonSerialize<PhotoNamingConfiguration>
{
    /// <summary>
    /// Holds the configuration to diff against; while it is null every option is serialized.
    /// </summary>
    private PhotoNamingConfiguration _other;

    /// <summary>
    /// Method invoked before serializing to keep the configuration to compare against.
    /// </summary>
    /// <param name="other">The configuration to compare against.</param>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void PrepareFlexJsonSerialize(PhotoNamingConfiguration other)
    {
        // A null baseline is ignored, so an earlier baseline stays in place and is not cleared.
        if (other == null) return;

        _other = other;
    }

    /// <summary>
    /// Gets or sets the option to use for the photo name format
    /// </summary>
    public PhotoNameOption? OptionOne { get; set; }

    /// <summary>
    /// Skips OptionOne only when the baseline has a value equal to it; a null baseline value always
    /// serializes.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeOptionOne()
    {
        return _other == null || !_other.OptionOne.HasValue || OptionOne != _other.OptionOne;
    }

    /// <summary>
    /// Gets or sets the option to use for the photo name format
    /// </summary>
    public PhotoNameOption? OptionTwo { get; set; }

    /// <summary>
    /// Same rule as OptionOne: serialized unless it matches a non-null baseline value.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeOptionTwo()
    {
        return _other == null || !_other.OptionTwo.HasValue || OptionTwo != _other.OptionTwo;
    }

    /// <summary>
    /// Gets or sets the option to use for the photo name format
    /// </summary>
    public PhotoNameOption? OptionThree { get; set; }

    /// <summary>
    /// Same rule as OptionOne: serialized unless it matches a non-null baseline value.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeOptionThree()
    {
        return _other == null || !_other.OptionThree.HasValue || OptionThree != _other.OptionThree;
    }
}
