// Stand-in for the SmartInspect logging library (not served here): the pipe protocol. Each log entry
// goes as a packet over a named pipe to the program that listens on it (Flex Tac).
using System.IO.Pipes;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;

namespace Gurock.SmartInspect
{
    public enum PacketType { LogEntry }

    /// <summary>What a protocol sends: its type first, then its fields.</summary>
    public abstract class Packet
    {
        public abstract PacketType PacketType { get; }

        public void Write(BinaryWriter writer)
        {
            writer.Write((int)PacketType);
            WriteFields(writer);
        }

        protected abstract void WriteFields(BinaryWriter writer);

        /// <summary>Reads the next packet of a stream; null when the writer has gone.</summary>
        public static Packet Read(BinaryReader reader)
        {
            try
            {
                var type = (PacketType)reader.ReadInt32();
                return type switch
                {
                    PacketType.LogEntry => LogEntry.ReadFields(reader),
                    _ => throw new InvalidDataException("Unknown packet type " + type)
                };
            }
            catch (EndOfStreamException)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// SmartInspect's own log entries also carry an entry type, a viewer id, a color and data. This
    /// stub neither writes nor reads those fields, so a packet holds only the eight fields below,
    /// in this order on both sides.
    /// </summary>
    public class LogEntry : Packet
    {
        public override PacketType PacketType => PacketType.LogEntry;
        public string AppName { get; set; }
        public string SessionName { get; set; }
        public string HostName { get; set; }
        public string Title { get; set; }
        public Level Level { get; set; }
        public DateTime Timestamp { get; set; }
        public int ProcessId { get; set; }
        public int ThreadId { get; set; }

        protected override void WriteFields(BinaryWriter writer)
        {
            writer.Write(AppName ?? "");
            writer.Write(SessionName ?? "");
            writer.Write(HostName ?? "");
            writer.Write(Title ?? "");
            writer.Write((int)Level);
            writer.Write(Timestamp.ToBinary());
            writer.Write(ProcessId);
            writer.Write(ThreadId);
        }

        internal static LogEntry ReadFields(BinaryReader reader) => new LogEntry
        {
            AppName = reader.ReadString(),
            SessionName = reader.ReadString(),
            HostName = reader.ReadString(),
            Title = reader.ReadString(),
            Level = (Level)reader.ReadInt32(),
            Timestamp = DateTime.FromBinary(reader.ReadInt64()),
            ProcessId = reader.ReadInt32(),
            ThreadId = reader.ReadInt32()
        };
    }

    /// <summary>
    /// Formats a log entry by a pattern such as "[%timestamp{HH:mm:ss.fff}%] %title%": each
    /// %name% or %name{format}% is the entry's field of that name.
    /// </summary>
    public class PatternParser
    {
        private static readonly Regex Variable = new(@"%(\w+)(?:\{([^}]*)\})?%");

        public string Pattern { get; set; }

        public string Expand(LogEntry entry) => Variable.Replace(Pattern ?? "", m =>
        {
            var format = m.Groups[2].Success ? m.Groups[2].Value : null;
            return m.Groups[1].Value.ToLowerInvariant() switch
            {
                "appname" => entry.AppName,
                "session" => entry.SessionName,
                "hostname" => entry.HostName,
                "title" => entry.Title,
                "level" => entry.Level.ToString(),
                "timestamp" => entry.Timestamp.ToString(format),
                "process" => entry.ProcessId.ToString(format),
                "thread" => entry.ThreadId.ToString(format),
                _ => m.Value
            };
        });
    }

    /// <summary>
    /// Writes packets to the named pipe. Connects with the first packet; with reconnect set, a
    /// missing or lost pipe is tried again with a later packet, at most once an interval, otherwise
    /// the protocol stays off. Packets that find no pipe are dropped.
    /// </summary>
    public class PipeProtocol : IDisposable
    {
        private readonly PipeProtocolOptions _options;
        private readonly TimeSpan _interval;
        private readonly object _lock = new();
        private NamedPipeClientStream _pipe;
        private BinaryWriter _writer;
        private DateTime? _lastConnect;

        public PipeProtocol(PipeProtocolOptions options)
        {
            _options = options;
            _interval = ReconnectOptions.ParseInterval(options.Reconnect.Interval);
        }

        public void WritePacket(Packet packet)
        {
            lock (_lock)
            {
                if (_writer == null && !Connect())
                    return;
                try
                {
                    packet.Write(_writer);
                    _writer.Flush();
                }
                catch (IOException)
                {
                    // A failed write only closes the pipe and drops this packet, and the next
                    // packet goes through Connect again. SmartInspect itself reports protocol
                    // failures through its Error event, which this stub does not have.
                    Disconnect();
                }
            }
        }

        private bool Connect()
        {
            if (_lastConnect != null && (!_options.Reconnect.Enabled || DateTime.UtcNow - _lastConnect < _interval))
                return false;
            _lastConnect = DateTime.UtcNow;
            var pipe = new NamedPipeClientStream(".", _options.Pipename, PipeDirection.Out);
            try
            {
                pipe.Connect(0);
            }
            catch (Exception e) when (e is TimeoutException or IOException)
            {
                pipe.Dispose();
                return false;
            }
            _pipe = pipe;
            _writer = new BinaryWriter(pipe);
            return true;
        }

        private void Disconnect()
        {
            try { _pipe?.Dispose(); } catch (IOException) { }
            _pipe = null;
            _writer = null;
        }

        public void Dispose()
        {
            lock (_lock)
                Disconnect();
        }
    }

    /// <summary>Sends what the host logs (the sessions' entries among it) as log entries through a pipe protocol.</summary>
    public sealed class PipeLoggerProvider : ILoggerProvider
    {
        private readonly string _appName;
        private readonly PipeProtocol _protocol;

        public PipeLoggerProvider(string appName, PipeProtocol protocol)
        {
            _appName = appName;
            _protocol = protocol;
        }

        public ILogger CreateLogger(string categoryName) => new PipeLogger(this, categoryName);

        public void Dispose() => _protocol.Dispose();

        private sealed class PipeLogger : ILogger
        {
            private readonly PipeLoggerProvider _provider;
            private readonly string _session;

            public PipeLogger(PipeLoggerProvider provider, string session)
            {
                _provider = provider;
                _session = session;
            }

            public IDisposable BeginScope<TState>(TState state) => null;

            public bool IsEnabled(LogLevel logLevel) => logLevel != LogLevel.None;

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            {
                if (!IsEnabled(logLevel))
                    return;
                _provider._protocol.WritePacket(new LogEntry
                {
                    AppName = _provider._appName,
                    SessionName = _session,
                    HostName = Environment.MachineName,
                    Title = formatter(state, exception),
                    Level = logLevel switch
                    {
                        LogLevel.Trace => Level.Verbose,
                        LogLevel.Debug => Level.Debug,
                        LogLevel.Warning => Level.Warning,
                        LogLevel.Error => Level.Error,
                        LogLevel.Critical => Level.Fatal,
                        _ => Level.Message
                    },
                    Timestamp = DateTime.Now,
                    ProcessId = Environment.ProcessId,
                    ThreadId = Environment.CurrentManagedThreadId
                });
            }
        }
    }
}
