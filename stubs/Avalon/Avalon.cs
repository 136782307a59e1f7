// Stand-in for the Avalon terminal/colour library: ANSI foreground colours, the line model, the
// colour-token pass, and a terminal control that shows lines with their ANSI colours.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Avalon.Common.Colors;
using Avalon.Common.Models;

namespace Avalon.Common.Colors
{
    /// <summary>
    /// One ANSI SGR foreground code; its text is the escape sequence.
    /// </summary>
    public class AnsiColor
    {
        public AnsiColor(int code, Color color)
        {
            Code = code;
            Color = color;
        }

        public int Code { get; }
        public Color Color { get; }

        public override string ToString() => $"\x1b[{Code}m";
    }

    public static class AnsiForegroundColors
    {
        public static readonly AnsiColor Black = new(30, System.Windows.Media.Colors.Black);
        public static readonly AnsiColor DarkRed = new(31, Color.FromRgb(128, 0, 0));
        public static readonly AnsiColor DarkGreen = new(32, Color.FromRgb(0, 128, 0));
        public static readonly AnsiColor DarkYellow = new(33, Color.FromRgb(128, 128, 0));
        public static readonly AnsiColor DarkBlue = new(34, Color.FromRgb(0, 0, 128));
        public static readonly AnsiColor Magenta = new(35, Color.FromRgb(255, 0, 255));
        public static readonly AnsiColor DarkCyan = new(36, Color.FromRgb(0, 128, 128));
        public static readonly AnsiColor LightGray = new(37, Color.FromRgb(192, 192, 192));
        public static readonly AnsiColor DarkGray = new(90, Color.FromRgb(128, 128, 128));
        public static readonly AnsiColor Red = new(91, Color.FromRgb(255, 0, 0));
        public static readonly AnsiColor Green = new(92, Color.FromRgb(0, 255, 0));
        public static readonly AnsiColor Yellow = new(93, Color.FromRgb(255, 255, 0));
        public static readonly AnsiColor Blue = new(94, Color.FromRgb(0, 0, 255));
        public static readonly AnsiColor Cyan = new(96, Color.FromRgb(0, 255, 255));
        public static readonly AnsiColor White = new(97, System.Windows.Media.Colors.White);

        internal static readonly IReadOnlyList<AnsiColor> All = new[]
        {
            Black, DarkRed, DarkGreen, DarkYellow, DarkBlue, Magenta, DarkCyan, LightGray,
            DarkGray, Red, Green, Yellow, Blue, Cyan, White
        };
    }
}

namespace Avalon.Common.Models
{
    public class Line
    {
        public string FormattedText { get; set; }
    }
}

namespace Avalon.Colors
{
    public static class Colorizer
    {
        /// <summary>
        /// Turns MUD colour tokens into ANSI codes. The Cake console output that the assistant
        /// shows carries ANSI codes only, so this stand-in knows no MUD tokens and leaves the
        /// text as it is.
        /// </summary>
        public static void MudToAnsiColorCodes(StringBuilder text)
        {
        }
    }
}

namespace Avalon.Controls
{
    /// <summary>
    /// A read-only, scrolling text view; Append adds a line's text, coloured by its ANSI
    /// foreground codes.
    /// </summary>
    public class Terminal : RichTextBox
    {
        private static readonly Regex Sgr = new("\x1b\\[([0-9;]*)m", RegexOptions.Compiled);
        private Paragraph _paragraph;
        private Brush _brush;

        public Terminal()
        {
            IsReadOnly = true;
            FontFamily = new FontFamily("Consolas");
            Background = Brushes.Black;
            Foreground = _brush = Brushes.LightGray;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            Document.Blocks.Clear();
            Document.Blocks.Add(_paragraph = new Paragraph());
        }

        public void Append(Line line)
        {
            var text = line.FormattedText ?? string.Empty;
            var at = 0;
            foreach (Match match in Sgr.Matches(text))
            {
                AddRun(text[at..match.Index]);
                foreach (var part in match.Groups[1].Value.Split(';'))
                {
                    if (part is "" or "0" or "39")
                        _brush = Foreground;
                    else if (int.TryParse(part, out var code) && AnsiForegroundColors.All.FirstOrDefault(p => p.Code == code) is { } color)
                        _brush = new SolidColorBrush(color.Color);
                }
                at = match.Index + match.Length;
            }
            AddRun(text[at..]);
            ScrollToEnd();
        }

        private void AddRun(string text)
        {
            if (text.Length > 0)
                _paragraph.Inlines.Add(new Run(text) { Foreground = _brush });
        }
    }
}
