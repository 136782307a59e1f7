/*
 * Shared setting key names and colour values.
 */
namespace Flex.API.DataObjects.Settings.Helpers;

public class SettingsConstants
{
    public const string DefaultKeyName = "NPowerDRARAVAN General";
    public const string Global = "GLOBALDNA";
    public const string Operator = "!OPERATOR";
    /// <summary>
    /// Each colour packs red, green and blue as R*65536 + G*256 + B, e.g. 135*65536 + 206*256 + 250
    /// = 8900346.
    /// </summary>
    public const int Rgb135x206x250 = 8900346;
    public const int Rgb240x120x120 = 15759480;
    public const int Rgb254x255x128 = 16711552;
    public const int Rgb255x255x255 = 16777215;
    public const int Rgb0x0x128 = 128;
    public const int Rgb240x240x240 = 15790320;
}
