using System;
using DevExpress.Mvvm;

namespace Flexible.Frosting
{
    /// <summary>
    /// The Cake console of the assistant: every write goes as a <see cref="ConsoleMessage"/>
    /// through the default messenger to the terminal view. Made by ViewModelSource.Create, so it
    /// stays public and unsealed with a parameterless constructor.
    /// </summary>
    public class Console : Cake.Core.IConsole
    {
        public virtual ConsoleColor ForegroundColor { get; set; } = ConsoleColor.Gray;

        public virtual ConsoleColor BackgroundColor { get; set; } = ConsoleColor.Black;

        /// <summary>
        /// The terminal view renders ANSI colour codes.
        /// </summary>
        public virtual bool SupportAnsiEscapeCodes => true;

        public void Write(string format, params object[] arg) => Send(format, arg, ConsoleMessageType.Text);

        public void WriteLine(string format, params object[] arg) => Send(format, arg, ConsoleMessageType.TextLine);

        public void WriteError(string format, params object[] arg) => Send(format, arg, ConsoleMessageType.Error);

        public void WriteErrorLine(string format, params object[] arg) => Send(format, arg, ConsoleMessageType.ErrorLine);

        public void ResetColor()
        {
            ForegroundColor = ConsoleColor.Gray;
            BackgroundColor = ConsoleColor.Black;
        }

        private void Send(string format, object[] arg, ConsoleMessageType type)
        {
            Messenger.Default.Send(new ConsoleMessage
            {
                Format = format,
                Arguments = arg,
                ForegroundColor = type is ConsoleMessageType.Error or ConsoleMessageType.ErrorLine ? ConsoleColor.Red : ForegroundColor,
                MessageType = type
            });
        }
    }
}
