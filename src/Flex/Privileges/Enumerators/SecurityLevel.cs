namespace Flex.Privileges.Enumerators
{
    /// <summary>
    /// The security level of a door or access level group; the hardware keeps it in bits 20 to 31
    /// of the rights mask. Rights that differ per level switch to their _L, _M and _H members.
    /// </summary>
    public enum SecurityLevel
    {
        Normal = 0,
        Low = 1,
        Medium = 2,
        High = 3,

        // The names Mercury gives the security level of a door (the low bits 8, 4 and 2 of
        // its distribution mask, else none).
        None = Normal,
        Unclassified = Normal,
        Visitor = Low,
        Standard = Low,
        Employee = Medium,
        Intermediate = Medium,
        Resident = High,
        Privileged = High,

        // The names the KONE service gives them, by the low four bits of a door's
        // DistributionMask: 8, 4 and 2 are Low, Medium and High, any other Normal.
        Partial = Normal,
        Sysadmins = Normal,
        UnAssigned = Normal,
        Restricted = Low,
        Partner = Low,
        AssignedEffective = Low,
        Public = Medium,
        Operators = Medium,
        AssignedPending = Medium,
        Both = High,
        Administrators = High,
        AssignedExpired = High
    }
}
