/*
 * Holds three optional photo name option slots, each null until a caller sets it.
 */
using Flex.Common;

namespace Flex.API.DataObjects;

public class PhotoNamingConfiguration
{
    public PhotoNameOption? OptionOne { get; set; } = null;
    public PhotoNameOption? OptionTwo { get; set; } = null;
    public PhotoNameOption? OptionThree { get; set; } = null;
}
