namespace Flex.Client.Logging
{
    /// <summary>
    /// What the payload of a console entry is.
    /// </summary>
    internal enum LogObjectType
    {
        String,
        Object,
        List
    }
}
