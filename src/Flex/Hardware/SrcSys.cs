namespace Flex.Hardware
{
    /// <summary>
    /// The outside systems that take the access level group changes of a credential from
    /// ExternalSystemDownloads (its SrcSystem); Schindler's number is the one its part writes.
    /// </summary>
    public enum SrcSys
    {
        Schindler = 14,
        Nimbus = 15
    }
}
