/*
 * Holds one nullable integer setting, default 0, converted by IntValueConverter and excluded from
 * JSON serialization.
 */
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Newtonsoft.Json;

namespace Flex.API.DataObjects.Settings.Helpers;

public class PhotoNameSettings
{
    [JsonIgnore]
    [Settings(ValueConverter = typeof(IntValueConverter),
        Name = "PhotoNameConfiguration",
        DefaultValue = 0)]
    public int? PhotoNameConfiguration { get; set; }
}
