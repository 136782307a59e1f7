namespace Flex.Relay.DataObjects.Enumerations;

/// <summary>
/// The numbers of the API's alarm status; Trouble (returned to normal, not acknowledged) and Clear
/// (acknowledged and returned to normal) are the relay's names for ReturnToNormal and PendingClear.
/// </summary>
public enum AlarmStatus
{
    PendingClear = 0,
    Clear = PendingClear,
    ReturnToNormal = 1,
    Trouble = ReturnToNormal,
    Acknowledge = 2,
    Alarm = 3,
    Unknown = 4,
    Normal = 5,
}
