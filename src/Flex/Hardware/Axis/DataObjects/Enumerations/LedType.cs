namespace Flex.Hardware.Axis.DataObjects.Enumerations
{
    /// <summary>
    /// The LED that a reader drives, as the controller's settings store its number.
    /// </summary>
    public enum LedType
    {
    }
}
