using Flex.Common;

namespace Flex.API.Helpers;

/// <summary>
/// The parts a new photo's file name is built from, packed one byte each (lowest first) in the
/// "PhotoNameConfiguration" setting, as the settings converter reads it.
/// </summary>
internal class PhotoNameConfiguration
{
    public uint Flags { get; set; }

    public PhotoNameOption OptionOne => (PhotoNameOption)(Flags & 0xFF);

    public PhotoNameOption OptionTwo => (PhotoNameOption)((Flags >> 8) & 0xFF);

    public PhotoNameOption OptionThree => (PhotoNameOption)((Flags >> 16) & 0xFF);
}
