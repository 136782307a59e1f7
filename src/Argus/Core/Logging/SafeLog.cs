using System.Globalization;
using System.Text;
using Argus.Core.Time;

namespace Argus.Core.Logging;

/// <summary>Verbosity of a <see cref="SafeLog"/>.</summary>
public enum LogLevel
{
    /// <summary>Info, warnings and errors are written.</summary>
    Normal,
}

/// <summary>
/// Structured, injection-safe log: one line per event, "time LEVEL event key=value ...". Values
/// are quoted and their control characters escaped, so directory- or tenant-supplied text can't
/// forge log lines; fields whose name marks a secret are written as &lt;redacted&gt;.
/// </summary>
public sealed class SafeLog
{
    private static readonly string[] SecretNames = ["secret", "password", "passphrase", "token", "credential"];
    private readonly TextWriter writer;
    private readonly object gate = new();

    public SafeLog(TextWriter writer, LogLevel level)
    {
        ArgumentNullException.ThrowIfNull(writer);
        this.writer = writer;
        Level = level;
    }

    public LogLevel Level { get; }

    public void Info(string eventName, params (string Name, object Value)[] fields) => Write("INFO", eventName, fields);

    public void Warn(string eventName, params (string Name, object Value)[] fields) => Write("WARN", eventName, fields);

    public void Error(string eventName, params (string Name, object Value)[] fields) => Write("ERROR", eventName, fields);

    private void Write(string level, string eventName, (string Name, object Value)[] fields)
    {
        var line = new StringBuilder();
        line.Append(SystemClock.Instance.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture))
            .Append(' ').Append(level).Append(' ').Append(Escape(eventName, quote: false));
        foreach (var (name, value) in fields ?? [])
        {
            line.Append(' ').Append(Escape(name, quote: false)).Append('=');
            line.Append(SecretNames.Any(s => name.Contains(s, StringComparison.OrdinalIgnoreCase))
                ? "<redacted>"
                : Escape(Convert.ToString(value, CultureInfo.InvariantCulture) ?? "null", quote: true));
        }
        lock (gate)
        {
            writer.WriteLine(line.ToString());
            writer.Flush();
        }
    }

    /// <summary>Escapes backslash, quote and every control character; quotes values that need it.</summary>
    private static string Escape(string text, bool quote)
    {
        var sb = new StringBuilder(text.Length + 2);
        var needsQuotes = text.Length == 0;
        foreach (var c in text)
        {
            switch (c)
            {
                case '\\': sb.Append(@"\\"); break;
                case '"': sb.Append("\\\""); needsQuotes = true; break;
                case '\n': sb.Append(@"\n"); break;
                case '\r': sb.Append(@"\r"); break;
                case '\t': sb.Append(@"\t"); break;
                default:
                    if (char.IsControl(c) || c is '\u2028' or '\u2029')
                    {
                        sb.Append(@"\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                    }
                    else
                    {
                        needsQuotes |= c is ' ' or '=';
                        sb.Append(c);
                    }
                    break;
            }
        }
        return quote && needsQuotes ? "\"" + sb + "\"" : sb.ToString();
    }
}
