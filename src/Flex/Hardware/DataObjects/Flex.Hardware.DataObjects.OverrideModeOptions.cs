/*
 * Pairs a door mode with an integer duration for an override.
 */
using Flex.Hardware.DataObjects.Enumerations;

namespace Flex.Hardware.DataObjects
{
    public class OverrideModeOptions
    {
        public DoorMode DoorMode { get; set; }
        public int Duration { get; set; }
    }
}
