/*
 * Two door alarm kinds; Forced is zero, hence the default.
 */
namespace Flex.Hardware.DataObjects.Enumerations
{
    public enum DoorAlarm
    {
        Forced = 0,
        Held = 1,
    }
}
