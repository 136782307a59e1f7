/*
 * Shows console output in a terminal control. On construction the view subscribes to
 * ConsoleMessage through the default Messenger. Each message is formatted, prefixed with an ANSI
 * colour when it carries no escape codes, and echoed. EchoText moves work onto the UI thread and
 * converts colour codes before appending. OnUnloaded removes the subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Argus.Memory;
using Avalon.Colors;
using Avalon.Common.Colors;
using Avalon.Common.Models;
using DevExpress.Mvvm;
using Flexible.Frosting;

namespace FlexibleAssistant.Views
{
    public partial class TerminalView
    {
        /// <summary>
        /// Covers all sixteen ConsoleColor values, so the indexer lookup below finds a prefix for
        /// any colour.
        /// </summary>
        private readonly Dictionary<ConsoleColor, AnsiColor> _colorMap = new()
        {
            { ConsoleColor.Black, AnsiForegroundColors.Black },
            { ConsoleColor.Blue, AnsiForegroundColors.Blue },
            { ConsoleColor.Cyan, AnsiForegroundColors.Cyan },
            { ConsoleColor.DarkBlue, AnsiForegroundColors.DarkBlue },
            { ConsoleColor.DarkCyan, AnsiForegroundColors.DarkCyan },
            { ConsoleColor.DarkGray, AnsiForegroundColors.DarkGray },
            { ConsoleColor.DarkGreen, AnsiForegroundColors.DarkGreen },
            { ConsoleColor.DarkMagenta, AnsiForegroundColors.Magenta },
            { ConsoleColor.DarkRed, AnsiForegroundColors.DarkRed },
            { ConsoleColor.DarkYellow, AnsiForegroundColors.DarkYellow },
            { ConsoleColor.Gray, AnsiForegroundColors.LightGray },
            { ConsoleColor.Green, AnsiForegroundColors.Green },
            { ConsoleColor.Magenta, AnsiForegroundColors.Magenta },
            { ConsoleColor.Red, AnsiForegroundColors.Red },
            { ConsoleColor.White, AnsiForegroundColors.White },
            { ConsoleColor.Yellow, AnsiForegroundColors.Yellow }
        };

        public TerminalView()
        {
            InitializeComponent();

            Messenger.Default.Register<ConsoleMessage>(this, p =>
            {
                // string.Format runs only when arguments exist, so braces in plain text are left
                // alone. For example, an exception string sent with an empty argument array is
                // used as is.
                var message = p.Arguments != null && p.Arguments.Any() ? string.Format(p.Format, p.Arguments) : p.Format;

                // A null message yields null rather than -1, so it gets no prefix. Messages that
                // already contain escape codes keep their own colours.
                if (message?.IndexOf('\x1b') == -1) // message does not contain neither \x1b, or esc in ascii, or 27 in decimal, or 0x1b in hexadecimal
                    message = $"{_colorMap[p.ForegroundColor]}{message}";

                // Message types not listed here are dropped.
                switch (p.MessageType)
                {
                    case ConsoleMessageType.Text:
                    case ConsoleMessageType.Error:
                        EchoText(new() { FormattedText = message });
                        break;

                    case ConsoleMessageType.TextLine:
                    case ConsoleMessageType.ErrorLine:
                        EchoText(new() { FormattedText = $"{message}\n" });
                        break;
                }
            });
        }

        public void EchoText(Line line)
        {
            // Messages can arrive from the background run thread, so the call is re-posted to the
            // UI thread and this invocation returns.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    EchoText(line);
                });

                return;
            }

            // The pooled builder is returned only after its text has been copied out into the
            // line.
            var text = StringBuilderPool.Take(line.FormattedText);
            Colorizer.MudToAnsiColorCodes(text);
            line.FormattedText = text.ToString();
            StringBuilderPool.Return(text);

            Terminal.Append(line);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Unregister<ConsoleMessage>(this);
        }
    }
}
