using System;

namespace Flex.API.DataObjects;

/// <summary>
/// Describes a photo associated with a Person
/// </summary>
public class Photo
{
    /// <summary>
    /// Gets or sets a value indicating whether it is used to create a badge
    /// </summary>
    public bool Badge { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether it is used for biometrics
    /// </summary>
    public bool Biometric { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether it is a default photo
    /// </summary>
    public bool Default { get; set; }

    /// <summary>
    /// Gets or sets the description
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether it should be shown to the operator
    /// </summary>
    public bool Display { get; set; }

    /// <summary>
    /// Gets or sets the api call index
    /// </summary>
    public int Index { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether it is a signature
    /// </summary>
    public bool Signature { get; set; }

    /// <summary>
    /// Gets or sets the GUID unique to the photo
    /// </summary>
    public Guid UniqueKey { get; set; }

    /// <summary>
    /// Gets or sets the URL/LOCATION of the photo
    /// </summary>
    public string Url { get; set; }

    /// <summary>
    /// Gets or sets the user person key
    /// </summary>
    public Guid PersonnelKey { get; set; }

    /// <summary>
    /// Gets or sets the user photo identifier
    /// </summary>
    public int PhotoId { get; set; }

    /// <summary>The photo's flag bits (1 default, 2 display, 4 signature, 8 biometric, 16 badge).</summary>
    public int? Flags { get; set; }

    /// <summary>A file whose picture replaces the stored one.</summary>
    public string Path { get; set; }

    public int? FkDetails { get; set; }
}
