namespace System;

/// <summary>
/// A Guid written as 22 URL-safe base64 characters, the form the client's routes use.
/// </summary>
public readonly struct ShortGuid
{
    public ShortGuid(string value)
    {
        Value = value;
        Guid = ShortGuidExtension.ToGuid(value);
    }

    public ShortGuid(Guid guid)
    {
        Guid = guid;
        Value = guid.ToShortGuid();
    }

    public Guid Guid { get; }

    public string Value { get; }

    public override string ToString() => Value;

    public static implicit operator ShortGuid(string value) => new(value);

    public static implicit operator ShortGuid(Guid guid) => new(guid);

    public static implicit operator Guid(ShortGuid shortGuid) => shortGuid.Guid;

    public static implicit operator string(ShortGuid shortGuid) => shortGuid.Value;
}

public static class ShortGuidExtension
{
    public static string ToShortGuid(this Guid guid) =>
        Convert.ToBase64String(guid.ToByteArray()).Replace('/', '_').Replace('+', '-')[..22];

    /// <summary>A Guid from its short form; a full Guid string is read as it is.</summary>
    public static Guid ToGuid(string value)
    {
        if (Guid.TryParse(value, out var guid)) return guid;
        return new Guid(Convert.FromBase64String(value.Replace('_', '/').Replace('-', '+') + "=="));
    }
}
