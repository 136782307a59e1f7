/*
 * Commands posted as the body of the time schedule mode endpoint; values start at one.
 */
using AutoMapper;

namespace Flex.Hardware.Mercury.DataObjects.Enumerations
{
    public enum TimeScheduleControl
    {
        TemporaryOff = 1,
        TemporaryOn = 2,
        OverrideOff = 3,
        OverrideOn = 4,
        ResumeNormalState = 5,
        RefreshStatus = 6
    }
}
