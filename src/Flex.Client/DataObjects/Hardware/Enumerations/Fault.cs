/*
 * Input fault states; Inactive is zero, followed by Active and specific fault conditions.
 */
namespace Flex.Client.DataObjects.Hardware.Enumerations;

public enum Fault
{
    Inactive,
    Active,
    Ground,
    Short,
    Open,
    ForeignVoltage,
    NonSettling,
}
