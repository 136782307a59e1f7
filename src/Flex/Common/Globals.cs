namespace Flex.Common;

/// <summary>
/// Values the parts share.
/// </summary>
public static class Globals
{
    /// <summary>
    /// The date a command row carries while it is not yet requested or sent: SQL Server's day zero.
    /// </summary>
    public static readonly DateTime DefaultDateTime = new(1900, 1, 1);
}
