using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;

namespace Flex.API.DataObjects.Settings.Station;

/// <summary>
/// The timers of a site's driver, in seconds, read from the rows of the site's name.
/// </summary>
public class SiteDriver
{
    [Station(ValueConverter = typeof(IntValueConverter), Name = "Commands Timer", DefaultValue = 5)]
    public int? CommandsTimer { get; set; }

    [Station(ValueConverter = typeof(IntValueConverter), Name = "Download Timer", DefaultValue = 60)]
    public int? DownloadTimer { get; set; }

    [Station(ValueConverter = typeof(IntValueConverter), Name = "Peripheral", DefaultValue = 3600)]
    public int? Peripheral { get; set; }
}
