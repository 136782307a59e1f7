/*
 * Time schedule commands coded 1 to 6; zero names no command.
 */
namespace Flex.Client.DataObjects.Hardware.Enumerations;

public enum TimeScheduleControl
{
    TemporaryOff = 1,
    TemporaryOn = 2,
    OverrideOff = 3,
    OverrideOn = 4,
    ResumeNormalState = 5,
    RefreshStatus = 6,
}
