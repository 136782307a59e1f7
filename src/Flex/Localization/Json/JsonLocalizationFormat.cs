/*
 * Shape of one JSON entry: a key, its default value and its translations keyed by culture name.
 */
namespace Flex.Localization.Json;

internal class JsonLocalizationFormat
{
    public string Key { get; set; } = null!;
    public string Value { get; set; } = null!;
    public Dictionary<string, string> Cultures = new Dictionary<string, string>();
}
