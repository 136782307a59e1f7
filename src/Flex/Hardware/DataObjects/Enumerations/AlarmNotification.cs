/*
 * Alarm notification kinds with explicit values 0 to 10; None, at zero, is the default.
 */
namespace Flex.Hardware.DataObjects.Enumerations
{
    public enum AlarmNotification
    {
        None = 0,
        Alarms = 1,
        Bumped = 2,
        Acknowledged = 3,
        Transferred = 4,
        ReturnToNormal = 5,
        Purge = 6,
        Remove = 7,
        Normal = 8,
        ClearAll = 9,
        Addin = 10,
    }
}
