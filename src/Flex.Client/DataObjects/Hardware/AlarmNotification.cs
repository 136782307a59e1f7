/*
 * Kinds of alarm notification, with None as the zero default value.
 */
namespace Flex.Client.DataObjects.Hardware;

public enum AlarmNotification
{
    None,
    Alarms,
    Bumped,
    Acknowledged,
    Transferred,
    ReturnToNormal,
    Purge,
    Remove,
    Normal,
    ClearAll,
    Addin
}
