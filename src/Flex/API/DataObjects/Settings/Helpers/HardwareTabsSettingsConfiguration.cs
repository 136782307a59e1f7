namespace Flex.API.DataObjects.Settings.Helpers;

/// <summary>
/// The hardware tabs a station shows and which of them list all their items, unpacked from the
/// "Hardware Tabs Settings" mask; null leaves a flag unset.
/// </summary>
public class HardwareTabsSettingsConfiguration
{
    public bool? IsTabsAllSet { get; set; }
    public bool? IsTabsRdrsSet { get; set; }
    public bool? IsTabsMPsSet { get; set; }
    public bool? IsTabsCPsSet { get; set; }
    public bool? IsTabsAssaSet { get; set; }
    public bool? IsTabsACMsSet { get; set; }
    public bool? IsTabsMPGsSet { get; set; }
    public bool? IsTabsTimezoneSet { get; set; }
    public bool? IsAllCamerasSet { get; set; }
    public bool? IsAllDoorsSet { get; set; }
    public bool? IsAllElevatorsSet { get; set; }
    public bool? IsAllMPGsSet { get; set; }
    public bool? IsAllAreasSet { get; set; }
    public bool? IsAllMPsSet { get; set; }
    public bool? IsAllCPsSet { get; set; }
    public bool? IsAllReadersSet { get; set; }
    public byte? DefaultTab { get; set; }
    public bool? IsAllPeriphsSet { get; set; }
    public bool? IsTabsPeriphsSet { get; set; }
    public bool? IsTabsAreasSet { get; set; }
    public bool? IsAllTimezoneSet { get; set; }
    public bool? IsAllChannelsSet { get; set; }
    public bool? IsSpareSet { get; set; }
}
