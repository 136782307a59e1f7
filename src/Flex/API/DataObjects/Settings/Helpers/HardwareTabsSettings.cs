/*
 * Maps one 32-bit setting to a set of tab flags plus a default tab, and back again.
 * ToHardwareTabsSettingsConfiguration reads bits 0-15 and 24-31 as flags and byte 2 as DefaultTab.
 * ToInt32 rebuilds the same four-byte layout from the nullable fields, and HasValue tells whether
 * any field was supplied at all.
 */
using System.Collections;
using Flex.API.Attributes.Settings;
using Flex.API.Attributes.Settings.Helpers;
using Flex.Privileges.Extensions;
using Newtonsoft.Json;

namespace Flex.API.DataObjects.Settings.Helpers;

public class HardwareTabsSettingsInternal
{
    /// <summary>
    /// Nullable, and read through IntValueConverter under the name given in the Station attribute.
    /// </summary>
    [JsonIgnore]
    [Station(ValueConverter = typeof(IntValueConverter),
        Name = "Hardware Tabs Settings",
        DefaultValue = 536930941)]
    public int? HardwareTabsSettings { get; set; }
}

internal static class HardwareTabsSettingsConfigurationExtensions
{
    public static HardwareTabsSettingsConfiguration ToHardwareTabsSettingsConfiguration(this int value)
    {
        // GetBytes follows machine byte order; on little-endian platforms byte 0 holds bits 0-7,
        // so BitArray index i equals bit i of value.
        var valueAsBytes = BitConverter.GetBytes(value);
        var bytes = new BitArray(valueAsBytes);

        // For value 327683 (0x00050003), bits 0 and 1 set IsTabsAllSet and IsTabsRdrsSet, and byte
        // 2 gives DefaultTab 5; bits 26 and 27 are not read.
        return new HardwareTabsSettingsConfiguration
        {
            IsTabsAllSet = bytes.Get(0),
            IsTabsRdrsSet = bytes.Get(1),
            IsTabsMPsSet = bytes.Get(2),
            IsTabsCPsSet = bytes.Get(3),
            IsTabsAssaSet = bytes.Get(4),
            IsTabsACMsSet = bytes.Get(5),
            IsTabsMPGsSet = bytes.Get(6),
            IsTabsTimezoneSet = bytes.Get(7),
            IsAllCamerasSet = bytes.Get(8),
            IsAllDoorsSet = bytes.Get(9),
            IsAllElevatorsSet = bytes.Get(10),
            IsAllMPGsSet = bytes.Get(11),
            IsAllAreasSet = bytes.Get(12),
            IsAllMPsSet = bytes.Get(13),
            IsAllCPsSet = bytes.Get(14),
            IsAllReadersSet = bytes.Get(15),
            DefaultTab = (byte)valueAsBytes.GetValue(2),
            IsAllPeriphsSet = bytes.Get(24),
            IsTabsPeriphsSet = bytes.Get(25),
            IsTabsAreasSet = bytes.Get(28),
            IsAllTimezoneSet = bytes.Get(29),
            IsAllChannelsSet = bytes.Get(30),
            IsSpareSet = bytes.Get(31)
        };
    }

    public static int ToInt32(this HardwareTabsSettingsConfiguration value)
    {

        // Null flags count as false. Each group of eight booleans becomes one byte, with the first
        // element as the lowest bit.
        var bits0 = new BitArray(new[]
        {
            value.IsTabsAllSet ?? false,
            value.IsTabsRdrsSet ?? false,
            value.IsTabsMPsSet ?? false,
            value.IsTabsCPsSet ?? false,
            value.IsTabsAssaSet ?? false,
            value.IsTabsACMsSet ?? false,
            value.IsTabsMPGsSet ?? false,
            value.IsTabsTimezoneSet ?? false
        });
        var bits1 = new BitArray(new[]
        {
            value.IsAllCamerasSet ?? false,
            value.IsAllDoorsSet ?? false,
            value.IsAllElevatorsSet ?? false,
            value.IsAllMPGsSet ?? false,
            value.IsAllAreasSet ?? false,
            value.IsAllMPsSet ?? false,
            value.IsAllCPsSet ?? false,
            value.IsAllReadersSet ?? false
        });
        // The two fixed false entries sit at bits 26 and 27, which the reader ignores.
        var bits2 = new BitArray(new[]
        {
            value.IsAllPeriphsSet ?? false,
            value.IsTabsPeriphsSet ?? false,
            false,
            false,
            value.IsTabsAreasSet ?? false,
            value.IsAllTimezoneSet ?? false,
            value.IsAllChannelsSet ?? false,
            value.IsSpareSet ?? false
        });

        // BitArray.CopyTo packs the eight bits into one byte, with index 0 as the least
        // significant bit.
        static byte ConvertToByte(BitArray bits)
        {
            var ret = new byte[1];
            bits.CopyTo(ret, 0);
            return ret[0];
        }

        // The byte order mirrors the reader: flags, flags, DefaultTab (null becomes 0), flags.
        // ToInt then turns these 32 bits into the result.
        var bytes = new BitArray(new[]
        {
            ConvertToByte(bits0),
            ConvertToByte(bits1),
            value.DefaultTab ?? 0,
            ConvertToByte(bits2)
        });

        return bytes.ToInt();
    }

    /// <summary>
    /// True when any flag or DefaultTab is non-null, so a configuration with every field null can
    /// be told apart from one that sets everything to false.
    /// </summary>
    public static bool HasValue(this HardwareTabsSettingsConfiguration value)
        => value.IsTabsAllSet != null
           || value.IsTabsRdrsSet != null
           || value.IsTabsMPsSet != null
           || value.IsTabsCPsSet != null
           || value.IsTabsAssaSet != null
           || value.IsTabsACMsSet != null
           || value.IsTabsMPGsSet != null
           || value.IsTabsTimezoneSet != null
           || value.IsAllCamerasSet != null
           || value.IsAllDoorsSet != null
           || value.IsAllElevatorsSet != null
           || value.IsAllMPGsSet != null
           || value.IsAllAreasSet != null
           || value.IsAllMPsSet != null
           || value.IsAllCPsSet != null
           || value.IsAllReadersSet != null
           || value.IsAllPeriphsSet != null
           || value.IsTabsPeriphsSet != null
           || value.IsTabsAreasSet != null
           || value.IsAllTimezoneSet != null
           || value.IsAllChannelsSet != null
           || value.IsSpareSet != null
           || value.DefaultTab != null;
}
