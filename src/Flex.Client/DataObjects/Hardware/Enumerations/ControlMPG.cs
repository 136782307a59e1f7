/*
 * Control commands for an MPG: access plus several arm and disarm variants.
 */
namespace Flex.Client.DataObjects.Hardware.Enumerations;

public enum ControlMPG
{
    Access,
    Arm,
    Disarm,
    ForceArm,
    StandardArm,
    OverrideArm,
    SecuredAreaArm,
    SecuredAreaDisarm,
    SecuredAreaConditionallyArm
}
