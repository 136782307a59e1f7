namespace Flex.Hardware.Axis.DataObjects.Enumerations
{
    /// <summary>
    /// How a reader's keypad sends its key presses, as the controller's settings store its number.
    /// </summary>
    public enum KeypressType
    {
    }
}
