/*
 * Alarm states; PendingClear is zero, so a default value reads as PendingClear.
 */
namespace Flex.Client.DataObjects.Hardware;

public enum AlarmStatus
{
    PendingClear,
    ReturnToNormal,
    Acknowledge,
    Alarm,
    Unknown,
    Normal,
}
