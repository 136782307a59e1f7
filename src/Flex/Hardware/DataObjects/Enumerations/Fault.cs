/*
 * Fault states 0 to 6; Inactive, at zero, is the default.
 */
namespace Flex.Hardware.DataObjects.Enumerations
{
    public enum Fault
    {
        Inactive = 0,
        Active = 1,
        Ground = 2,
        Short = 3,
        Open = 4,
        ForeignVoltage = 5,
        NonSettling = 6,
    }
}
