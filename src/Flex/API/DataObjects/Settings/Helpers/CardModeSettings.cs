/*
 * Declares seven integer card mode multiplier settings. Each is read through IntValueConverter
 * from the setting named in its attribute and falls back to the attribute's DefaultValue, and
 * JsonIgnore keeps them out of serialized output.
 */
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Newtonsoft.Json;

namespace Flex.API.DataObjects.Settings.Helpers;

internal class CardModeSettings
{
    [JsonIgnore]
    [Settings(ValueConverter = typeof(IntValueConverter), Name = "Auto LeftShift FC Bit Multiplier", DefaultValue = 1)]
    public int Auto { get; set; }

    [JsonIgnore]
    [Settings(ValueConverter = typeof(IntValueConverter), Name = "Corporate LeftShift FC Bit Multiplier", DefaultValue = 100000)]
    public int CorporateMode { get; set; }

    /// <summary>
    /// Defaults to 0, while the other six all default above zero.
    /// </summary>
    [JsonIgnore]
    [Settings(ValueConverter = typeof(IntValueConverter), Name = "MultiFC LeftShift FC Bit Multiplier 5", DefaultValue = 0)]
    public int CustomMulti { get; set; }

    /// <summary>
    /// Property names and setting names differ: Multi26Bit, Multi32Bit, Multi35Bit and Multi37Bit
    /// read the names numbered 1 to 4, and CustomMulti above reads number 5.
    /// </summary>
    [JsonIgnore]
    [Settings(ValueConverter = typeof(IntValueConverter), Name = "MultiFC LeftShift FC Bit Multiplier 1", DefaultValue = 65536)]
    public int Multi26Bit { get; set; }

    [JsonIgnore]
    [Settings(ValueConverter = typeof(IntValueConverter), Name = "MultiFC LeftShift FC Bit Multiplier 2", DefaultValue = 32768)]
    public int Multi32Bit { get; set; }

    [JsonIgnore]
    [Settings(ValueConverter = typeof(IntValueConverter), Name = "MultiFC LeftShift FC Bit Multiplier 3", DefaultValue = 1048576)]
    public int Multi35Bit { get; set; }

    [JsonIgnore]
    [Settings(ValueConverter = typeof(IntValueConverter), Name = "MultiFC LeftShift FC Bit Multiplier 4", DefaultValue = 524288)]
    public int Multi37Bit { get; set; }
}
