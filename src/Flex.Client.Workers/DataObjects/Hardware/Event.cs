namespace Flex.Client.Workers.DataObjects.Hardware
{
    using System;

    /// <summary>
    /// A hardware event of the recent access widget.
    /// </summary>
    public class Event
    {
    }
}
