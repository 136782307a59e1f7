/*
 * Four pending-alarm actions; Acknowledge is zero, hence the default.
 */
namespace Flex.Hardware.DataObjects.Enumerations
{
    public enum PendingAlarm
    {
        Acknowledge = 0,
        Clear = 1,
        Dismiss = 2,
        ClearAll = 3,
    }
}
