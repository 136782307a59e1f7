/*
 * Door modes numbered 1 to 8 with no zero member. The names from Unlock onward are aliases of
 * those numbers.
 */
namespace Flex.Hardware.DataObjects.Enumerations
{
    public enum DoorMode
    {
        Disable = 1,
        Unlocked = 2,
        Locked = 3,
        FacilityCodeOnly = 4,
        CardOnly = 5,
        PinOnly = 6,
        CardAndPinRequired = 7,
        CardOrPinRequired = 8,
        /// <summary>
        /// Aliases share values, so ToString on such a value may return either name.
        /// </summary>
        Unlock = 2,
        Lock = 3,
        FacilityCode = 4,
        CredentialOnly = 5,
        CredentialAndPinRequired = 7,
        CredentialAndPin = 7,
        CredentialOrPinRequired = 8,
        CredentialOrPin = 8,
    }
}
