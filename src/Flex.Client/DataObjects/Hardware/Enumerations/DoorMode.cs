/*
 * Door modes numbered from 1 upward, so CardOrPinRequired ends at 8.
 */
namespace Flex.Client.DataObjects.Hardware.Enumerations;

public enum DoorMode
{
    Disable = 1,
    Unlocked,
    Locked,
    FacilityCodeOnly,
    CardOnly,
    PinOnly,
    CardAndPinRequired,
    CardOrPinRequired
}
