namespace Flex.Hardware.Axis.DataObjects.Enumerations
{
    /// <summary>
    /// The kind of reader on an input, as the controller's settings store its number.
    /// </summary>
    public enum ReaderType
    {
    }
}
