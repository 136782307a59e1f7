namespace Flex.Privileges
{
    /// <summary>
    /// The value of a read/write right: None (1), Read Only (2), Read-Write (3).
    /// </summary>
    public enum OperatorPermission
    {
        None = 1,
        Readonly = 2,
        ReadWrite = 3
    }
}
