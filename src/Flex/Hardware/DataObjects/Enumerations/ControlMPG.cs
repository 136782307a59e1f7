namespace Flex.Hardware.DataObjects.Enumerations
{
    /// <summary>
    /// Values run 0 to 8 with no gaps and are explicit so they stay fixed.
    /// </summary>
    public enum ControlMPG
    {
        Access = 0,
        Arm = 1,
        Disarm = 2,
        ForceArm = 3,
        StandardArm = 4,
        OverrideArm = 5,
        SecuredAreaArm = 6,
        SecuredAreaDisarm = 7,
        SecuredAreaConditionallyArm = 8,

        // The names of Mercury's handler; the last three are modes that only it knows.
        Armed = Arm,
        Standard = StandardArm,
        ConditionalArm = SecuredAreaConditionallyArm,
        Conditional = 9,
        Condition = 10,
        OverrideReset = 11,
    }
}
