namespace Flex.Hardware.Axis.DataObjects.Enumerations
{
    /// <summary>
    /// How the controller sets its time, as the controller's settings store its number.
    /// </summary>
    public enum TimeSetBy
    {
    }
}
