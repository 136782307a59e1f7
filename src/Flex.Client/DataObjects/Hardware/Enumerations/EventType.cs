namespace Flex.Client.DataObjects.Hardware.Enumerations;

/// <summary>
/// The named event types that the event filters group (see EventFilterExtension).
/// </summary>
public enum EventType
{
    HardKeyChanged,
    PinChanged,
    HostComm,
    StartupAppCMD,
    StartupAppResp,
    StartupColdCMD,
    StartupColdresp,
    StartupWarmCMD,
    Clockset,
    StartupDownLoad,
    Diagnostic,
    HostActive,
    HostStandBy,
    HDWPowerFail,
    Operator
}
