namespace Flex.Shared.DataObjects
{
    /// <summary>
    /// The security level of an access level group.
    /// </summary>
    public enum SecurityLevel
    {
        Normal = 0,
        Low = 1,
        Medium = 2,
        High = 3,
        Custom1 = 4,
        Custom2 = 5,
        Custom3 = 6,
        Custom4 = 7
    }
}
