/*
 * Holds five configurable cardholder type labels as strings, each read through
 * StringValueConverter from its named setting and hidden from JSON serialization.
 */
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Newtonsoft.Json;

namespace Flex.API.DataObjects.Settings.Helpers;

public class CardholderTypeSettings
{
    /// <summary>
    /// Property index and default label are offset by one when no stored value exists:
    /// CustomPersonType0 defaults to "Custom 1", and so on up to CustomPersonType4, which defaults
    /// to "Custom 5".
    /// </summary>
    [JsonIgnore]
    [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Person Type 0", DefaultValue = "Custom 1")]
    public string CustomPersonType0 { get; set; }

    [JsonIgnore]
    [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Person Type 1", DefaultValue = "Custom 2")]
    public string CustomPersonType1 { get; set; }

    [JsonIgnore]
    [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Person Type 2", DefaultValue = "Custom 3")]
    public string CustomPersonType2 { get; set; }

    [JsonIgnore]
    [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Person Type 3", DefaultValue = "Custom 4")]
    public string CustomPersonType3 { get; set; }

    [JsonIgnore]
    [Settings(ValueConverter = typeof(StringValueConverter), Name = "Custom Person Type 4", DefaultValue = "Custom 5")]
    public string CustomPersonType4 { get; set; }

}
