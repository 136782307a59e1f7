namespace Flex.Hardware.Mercury;

/// <summary>
/// The state of a command row for the DRARAVAN driver (DRARAVANHardwareControl.DRARAVANStatus): pending
/// until the driver has carried it out.
/// </summary>
public enum HardwareStatus
{
    Pending = 0
}

/// <summary>
/// <see cref="HardwareStatus"/> under the name the use limit handler gives it.
/// </summary>
public enum DRARAVANProcessStatus
{
    Unprocessed = HardwareStatus.Pending
}

/// <summary>
/// The command codes of DRARAVANHardwareControl rows that Mercury's handlers write by name.
/// </summary>
public enum DRARAVANCommand
{
    SetUserCounter = 3323
}
