using System;

namespace Flexible.Frosting
{
    /// <summary>
    /// One write of the Cake console, sent through the messenger to the terminal view.
    /// </summary>
    public class ConsoleMessage
    {
        public string Format { get; set; }
        public object[] Arguments { get; set; }
        public ConsoleColor ForegroundColor { get; set; }
        public ConsoleMessageType MessageType { get; set; }
    }
}
