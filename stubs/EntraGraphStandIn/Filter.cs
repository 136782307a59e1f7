// Stand-in for Microsoft Graph's OData $filter: "field op literal" terms joined by "and".
using System.Globalization;
using System.Text.Json.Nodes;

namespace EntraGraphStandIn;

public static class Filter
{
    /// <summary>
    /// Parses e.g. "createdDateTime ge 2025-01-01T00:00:00Z and clientAppUsed eq 'IMAP'" (ops eq,
    /// ne, gt, ge, lt, le; quoted strings with '' for a quote, or bare dates, numbers and booleans).
    /// An empty filter matches everything; a malformed one throws FormatException (Graph's 400).
    /// </summary>
    public static Func<JsonObject, bool> Parse(string? filter)
    {
        if (string.IsNullOrWhiteSpace(filter))
            return _ => true;
        var terms = new List<(string Field, string Op, string Value)>();
        var at = 0;
        while (true)
        {
            var field = Word(filter, ref at);
            var op = Word(filter, ref at).ToLowerInvariant();
            if (field.Length == 0 || op is not ("eq" or "ne" or "gt" or "ge" or "lt" or "le"))
                throw new FormatException("Invalid $filter near position " + at.ToString(CultureInfo.InvariantCulture) + ".");
            terms.Add((field, op, Literal(filter, ref at)));
            var next = Word(filter, ref at);
            if (next.Length == 0)
                break;
            if (!next.Equals("and", StringComparison.OrdinalIgnoreCase))
                throw new FormatException("Only 'and' joins $filter terms here.");
        }
        return o => terms.All(t => Holds(Compare(o[t.Field], t.Value), t.Op));
    }

    private static bool Holds(int? c, string op) => c is { } v && op switch
    {
        "eq" => v == 0, "ne" => v != 0, "gt" => v > 0, "ge" => v >= 0, "lt" => v < 0, _ => v <= 0,
    };

    /// <summary>Dates compare as instants, numbers as numbers, the rest ordinally; a missing field matches nothing.</summary>
    private static int? Compare(JsonNode? node, string literal)
    {
        if (node is null)
            return null;
        var text = node.GetValueKind() == System.Text.Json.JsonValueKind.String ? (string)node! : node.ToJsonString();
        if (DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var d1)
            && DateTimeOffset.TryParse(literal, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var d2))
            return d1.CompareTo(d2);
        if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var n1)
            && decimal.TryParse(literal, NumberStyles.Number, CultureInfo.InvariantCulture, out var n2))
            return n1.CompareTo(n2);
        return string.CompareOrdinal(text, literal);
    }

    private static string Word(string s, ref int at)
    {
        while (at < s.Length && s[at] == ' ') at++;
        var start = at;
        while (at < s.Length && s[at] != ' ') at++;
        return s[start..at];
    }

    private static string Literal(string s, ref int at)
    {
        while (at < s.Length && s[at] == ' ') at++;
        if (at >= s.Length || s[at] != '\'')
            return Word(s, ref at);
        var value = new System.Text.StringBuilder();
        for (at++; at < s.Length; at++)
        {
            if (s[at] == '\'')
            {
                if (at + 1 < s.Length && s[at + 1] == '\'') { value.Append('\''); at++; continue; }
                at++;
                return value.ToString();
            }
            value.Append(s[at]);
        }
        throw new FormatException("Unterminated string in $filter.");
    }
}
