namespace Argus.Core;

/// <summary>
/// An LDAP search filter. <see cref="Raw"/> takes filter text that is already escaped (a constant
/// such as "(objectClass=*)") and only checks that it is one balanced, parenthesised filter.
/// </summary>
public sealed record LdapFilter
{
    private LdapFilter(string text) => Text = text;

    /// <summary>The filter as sent on the wire.</summary>
    public string Text { get; }

    public static LdapFilter Raw(string text)
    {
        ArgumentNullException.ThrowIfNull(text);
        // The whole text must be one "( ... )" group: depth never drops below one inside it and
        // ends at zero exactly on the last character.
        var depth = 0;
        for (var i = 0; i < text.Length; i++)
        {
            depth += text[i] switch { '(' => 1, ')' => -1, _ => 0 };
            if (depth < 0 || (depth == 0 && i < text.Length - 1) || (i == 0 && text[i] != '('))
            {
                throw new ArgumentException("Not a single parenthesised LDAP filter: " + text, nameof(text));
            }
        }
        if (depth != 0 || text.Length < 3)
        {
            throw new ArgumentException("Not a single parenthesised LDAP filter: " + text, nameof(text));
        }
        return new LdapFilter(text);
    }

    public override string ToString() => Text;
}
