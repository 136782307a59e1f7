namespace Flex.Privileges.Enumerators
{
    /// <summary>
    /// The kind of a decoded right (see RightsDetail): a yes/no bit or a read/write value.
    /// </summary>
    public enum RightType
    {
        YesNo = 0,
        ReadWrite = 1
    }
}
