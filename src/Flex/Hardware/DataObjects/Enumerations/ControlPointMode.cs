/*
 * Values start at 1, so a zero ControlPointMode names no member.
 */
namespace Flex.Hardware.DataObjects.Enumerations
{
    public enum ControlPointMode
    {
        Deactivate = 1,
        Activate = 2,
        Momentary = 3,
        Pulse = 4,
    }
}
