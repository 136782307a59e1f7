/*
 * Nine door state kinds numbered 0 to 8; DoorOpenClosed, at zero, is the default.
 */
namespace Flex.Hardware.DataObjects.Enumerations
{
    public enum WantState
    {
        DoorOpenClosed = 0,
        DoorReaderMode = 1,
        DoorLockUnlock = 2,
        DoorLEDMode = 3,
        DoorExtended = 4,
        DoorForced = 5,
        DoorHeld = 6,
        DoorDSM = 7,
        DoorOther = 8,
    }
}
