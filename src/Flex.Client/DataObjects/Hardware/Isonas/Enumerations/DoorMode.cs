/*
 * Door modes with explicit codes 0 to 5, including lockdown and its removal.
 */
namespace Flex.Client.DataObjects.Hardware.Isonas.Enumerations;

public enum DoorMode
{
    Lock = 0,
    Unlock = 1,
    CredentialOnly = 2,
    CredentialOrPin = 3,
    LockDown = 4,
    RemoveLockDown = 5
}
