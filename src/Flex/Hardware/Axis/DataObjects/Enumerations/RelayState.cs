namespace Flex.Hardware.Axis.DataObjects.Enumerations
{
    /// <summary>
    /// The state of a reader's LED relay, as the controller's settings store its number.
    /// </summary>
    public enum RelayState
    {
    }
}
