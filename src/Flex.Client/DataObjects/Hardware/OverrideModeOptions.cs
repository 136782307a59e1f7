/*
 * Pairs a door mode with an integer duration for an override.
 */
using Flex.Client.DataObjects.Hardware.Enumerations;

namespace Flex.Client.DataObjects.Hardware
{
    public class OverrideModeOptions
    {
        public DoorMode DoorMode { get; set; }

        public int Duration { get; set; }
    }
}
