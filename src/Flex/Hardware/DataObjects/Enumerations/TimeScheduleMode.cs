/*
 * Off is zero, so an unset TimeScheduleMode is Off.
 */
namespace Flex.Hardware.DataObjects.Enumerations
{
    public enum TimeScheduleMode
    {
        Off = 0,
        On = 1,
        Scan = 2,
    }
}
