namespace Flex.Hardware.Axis.Commands
{
    /// <summary>
    /// The kinds of panel that the driver adds; a controller of unknown kind is stored as 0.
    /// </summary>
    public static class PanelType
    {
        public const int Controller01 = 1;
    }
}
