/*
 * Wraps a plain string in a ConsoleMessage and sends it through the DevExpress messenger, so code
 * outside a Cake run can write to the terminal view. The error variant is the same call with red
 * text and ErrorLine.
 */
using System;
using DevExpress.Mvvm;

namespace Flexible.Frosting
{
    /// <summary>
    /// Writes to the terminal view from outside a Cake run.
    /// </summary>
    public static class MessengerExtensions
    {
        public static void SendConsoleMessage(this IMessenger messenger, string message, ConsoleColor foregroundColor = ConsoleColor.Gray, ConsoleMessageType messageType = ConsoleMessageType.TextLine)
        {
            // The whole text goes in as Format, and Arguments is an empty array rather than null.
            messenger.Send(new ConsoleMessage
            {
                Format = message,
                Arguments = Array.Empty<object>(),
                ForegroundColor = foregroundColor,
                MessageType = messageType
            });
        }

        public static void SendConsoleErrorMessage(this IMessenger messenger, string message)
        {
            messenger.SendConsoleMessage(message, ConsoleColor.Red, ConsoleMessageType.ErrorLine);
        }
    }
}
