namespace Flex.Hardware.Axis.DataObjects.Enumerations
{
    /// <summary>
    /// The half duplex RS-485 protocol of a reader, as the controller's settings store its number.
    /// </summary>
    public enum Rs485HdProtocol
    {
    }
}
