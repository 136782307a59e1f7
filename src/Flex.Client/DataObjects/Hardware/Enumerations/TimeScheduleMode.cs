/*
 * Time schedule states with explicit codes: Off 0, On 1, Scan 2.
 */
namespace Flex.Client.DataObjects.Hardware.Enumerations;

public enum TimeScheduleMode
{
    Off = 0,
    On = 1,
    Scan = 2,
}
