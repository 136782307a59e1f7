namespace Flex.Relay.DataObjects.Enumerations;

/// <summary>
/// The driver's alarm notify types 1 to 10; anything else is None.
/// </summary>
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
