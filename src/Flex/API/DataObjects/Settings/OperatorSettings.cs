using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;

namespace Flex.API.DataObjects.Settings;

/// <summary>
/// The signed-in operator's own settings, stored under the operator station name.
/// </summary>
public class OperatorSettings
{
    [Operator(ValueConverter = typeof(BoolValueConverter), Name = nameof(DarkMode), DefaultValue = false)]
    public bool? DarkMode { get; set; }

    [Operator(ValueConverter = typeof(StringValueConverter), Name = nameof(NameFormatting), DefaultValue = "{{ personnel | FullName }}")]
    public string NameFormatting { get; set; }
}
