/*
 * Serializes a dictionary of localized strings to a JSON object whose property names are the
 * dictionary keys.
 */
using Microsoft.Extensions.Localization;
using Newtonsoft.Json;

namespace Flex.Localization;

public static class DictionaryExtensions
{
    public static string ToJson(this Dictionary<string, LocalizedString> self, bool valueOnly = true)
    {
        if (valueOnly)
        {
            // Keeps only the translated text, so each key maps to a plain string rather than to
            // the whole LocalizedString.
            return JsonConvert.SerializeObject(self.Select(p => new { key = p.Key, value = p.Value.Value }).ToDictionary(p => p.key, p => p.value));
        }
        return JsonConvert.SerializeObject(self.Select(p => new { key = p.Key, value = p.Value }).ToDictionary(p => p.key, p => p.value));
    }
}
