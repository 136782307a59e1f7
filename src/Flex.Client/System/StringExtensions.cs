/*
 * Wraps every case-insensitive match of each criterion, treated as a regular expression, in
 * highlight tags; patterns that fail are silently skipped.
 */
namespace System;

public static class StringExtensions
{
    public static string HighlightHtml(this string self, params string[] criteria)
    {
        if (string.IsNullOrEmpty(self) || !criteria.Any())
            return self;

        foreach (var criterion in criteria)
            try { self = System.Text.RegularExpressions.Regex.Replace(self, criterion, "<highlight>$0</highlight>", System.Text.RegularExpressions.RegexOptions.IgnoreCase); } catch { }

        return self;
    }
}
