/*
 * Auto-unlock settings; codes 2 and 3 are the first-card-unlock variants of 0 and 1.
 */
namespace Flex.Client.DataObjects.Hardware.Isonas.Enumerations;

public enum AutoUnlock
{
    Disable = 0,
    Enable = 1,
    DisableFirstCardUnlock = 2,
    EnableFirstCardUnlock = 3,
}
