/*
 * Packs three photo naming options into the low three bytes of an int and unpacks them again, with
 * a check for whether any option was given.
 */
using Flex.Common;

namespace Flex.API.DataObjects.Settings.Helpers;

internal static class PhotoNameConfigurationExtensions
{
    public static PhotoNamingConfiguration ToPhotoNamingConfiguration(this int value)
    {
        var valueAsBytes = BitConverter.GetBytes(value);

        return new PhotoNamingConfiguration
        {
            OptionOne = (PhotoNameOption)valueAsBytes[0],
            OptionTwo = (PhotoNameOption)valueAsBytes[1],
            OptionThree = (PhotoNameOption)valueAsBytes[2]
        };
    }

    public static int ToInt32(this PhotoNamingConfiguration value)
    {
        // A null option becomes 0 and the top byte is always 0. For OptionOne 2, OptionTwo 1 and
        // OptionThree null, the bytes [2,1,0,0] give 258 on little-endian platforms.
        var byteValues = new[] { (byte)value.OptionOne.GetValueOrDefault(), (byte)value.OptionTwo.GetValueOrDefault(), (byte)value.OptionThree.GetValueOrDefault(), (byte)0 };

        return BitConverter.ToInt32(byteValues, 0);
    }

    public static bool HasValue(this PhotoNamingConfiguration value)
        => value.OptionOne != null
           || value.OptionTwo != null
           || value.OptionThree != null;
}
