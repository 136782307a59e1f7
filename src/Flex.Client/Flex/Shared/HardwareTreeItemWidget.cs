namespace Flex.Shared
{
    /// <summary>
    /// The data template category of the widgets shown for an item of the hardware tree.
    /// </summary>
    public class HardwareTreeItemWidget
    {
    }
}
