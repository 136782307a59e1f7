/*
 * Holds five string settings grouped under the WaveLynx key, each with a display name, a
 * StringValueConverter and a default. As in UpperResistance, PrepareFlexJsonSerialize stores a
 * non-null baseline instance, and the ShouldSerialize methods return true when there is no
 * baseline value or when the current string differs from it.
 */
using System.ComponentModel;

namespace Flex.API.DataObjects.Settings;

using Attributes.Settings;
using Attributes.Settings.Helpers;
using Flex.API.Helpers.Settings;

public class WaveLynx : IJsonSerialize<WaveLynx>
{
    private WaveLynx _other;


    [EditorBrowsable(EditorBrowsableState.Never)]
    public void PrepareFlexJsonSerialize(WaveLynx other)
    {
        if (other == null)
            return;
        _other = other;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeIssuer()
    {
        if (_other?.Issuer == null)
            return true;
        return Issuer != _other.Issuer;
    }

    /// <summary>
    /// Compares the Kid property. The string != operator compares contents ordinally, so values
    /// that differ only in letter case count as changed.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeKids()
    {
        if (_other?.Kid == null)
            return true;

        return Kid != _other.Kid;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeSignKey()
    {
        if (_other?.SignKey == null)
            return true;

        return SignKey != _other.SignKey;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool ShouldSerializeCredentialUrl()
    {
        if (_other?.CredentialUrl == null)
            return true;

        return CredentialUrl != _other.CredentialUrl;
    }

    /// <summary>
    /// nameof is resolved at compile time, so Key is the literal WaveLynx and Name equals the
    /// property's name, and both follow a rename automatically.
    /// </summary>
    [Settings(Key = $"{nameof(WaveLynx)}",
        ValueConverter = typeof(StringValueConverter),
        Name = $"{nameof(Issuer)}",
        DefaultValue = "YOUR_ISSUER_ID")]
    public string Issuer { get; set; }

    [Settings(Key = $"{nameof(WaveLynx)}",
        ValueConverter = typeof(StringValueConverter),
        Name = $"{nameof(Kid)}",
        DefaultValue = "YOUR_KEY_ID")]
    public string Kid { get; set; }

    [Settings(Key = $"{nameof(WaveLynx)}",
        ValueConverter = typeof(StringValueConverter),
        Name = $"{nameof(SignKey)}",
        DefaultValue = "YOUR_SIGN_KEY")]
    public string SignKey { get; set; }
        
    [Settings(Key = $"{nameof(WaveLynx)}",
        ValueConverter = typeof(StringValueConverter),
        Name = $"{nameof(CredentialUrl)}",
        DefaultValue = "https://credential.fluidplatform.com/mc/v1")]
    public string CredentialUrl { get; set; }

    /// <summary>
    /// OemCode has no ShouldSerialize method in this class, so it falls outside the baseline
    /// comparison.
    /// </summary>
    [Settings(Key = $"{nameof(WaveLynx)}",
        ValueConverter = typeof(StringValueConverter),
        Name = $"{nameof(OemCode)}",
        DefaultValue = "OO")]
    public string OemCode { get; set; }
}
