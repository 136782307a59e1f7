namespace Flex.Hardware.Axis.DataObjects.Enumerations
{
    /// <summary>
    /// The kind of an input, with its supervision, as the controller's settings store its number.
    /// </summary>
    public enum InputTypeWithSupervision
    {
    }
}
