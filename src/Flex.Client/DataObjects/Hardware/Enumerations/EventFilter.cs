/*
 * Event filter categories, from broad groups to granted, denied and door events.
 */
namespace Flex.Client.DataObjects.Hardware.Enumerations;

public enum EventFilter
{
    Access,
    Comm,
    Detailed,
    Operator,
    AccessDenied,
    AccessGranted,
    DoorEvents
}
