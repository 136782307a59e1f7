namespace Flex.Client.DataObjects.Hardware.Engage.Enumerations;

/// <summary>
/// The door mode the user applied to the engage door by control door task <see cref="EngageControlDoorTask.DoorMode"/>
/// </summary>
public enum DoorMode
{
    /// <summary>
    /// LockCardOnly is zero and is the default of an unset door mode.
    /// </summary>
    LockCardOnly = 0,
    Unlocked = 1,
    Lockdown = 2,
    RemoveLockdown = 3
}
