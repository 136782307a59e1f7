// Stand-in for the SmartInspect logging library (not served here): its logging-builder options and
// registration. The sessions write through the host's loggers; the console and pipe protocols are
// loggers of the host, the others are kept as given.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Gurock.SmartInspect
{
    public enum FileRotate { None, Hourly, Daily, Weekly, Monthly }

    public class ReconnectOptions
    {
        public bool Enabled { get; set; }
        public string Interval { get; set; }

        /// <summary>A count with an optional unit: "500" (ms), "500ms", "1s", "2m", "1h", "1d".</summary>
        public static TimeSpan ParseInterval(string interval)
        {
            var match = System.Text.RegularExpressions.Regex.Match(interval ?? "", @"^\s*(\d+)\s*(ms|s|m|h|d)?\s*$");
            if (!match.Success)
                return TimeSpan.Zero;
            var count = long.Parse(match.Groups[1].Value);
            return match.Groups[2].Value switch
            {
                "s" => TimeSpan.FromSeconds(count),
                "m" => TimeSpan.FromMinutes(count),
                "h" => TimeSpan.FromHours(count),
                "d" => TimeSpan.FromDays(count),
                _ => TimeSpan.FromMilliseconds(count)
            };
        }
    }

    public class PipeProtocolOptions
    {
        /// <summary>The pipe that the protocol writes to and its listener reads.</summary>
        public string Pipename { get; set; } = "smartinspect";
        public ReconnectOptions Reconnect { get; } = new ReconnectOptions();
    }

    public class FileProtocolOptions
    {
        public bool Append { get; set; }
        public string Filename { get; set; }
        public int MaxParts { get; set; }
        public string MaxSize { get; set; }
        public FileRotate Rotate { get; set; }
    }

    public class ConsoleProtocolOptions
    {
        public bool ShowTextViewer { get; set; }
    }

    public class SmartInspectOptions
    {
        public string AppName { get; set; }
        public string BasePath { get; set; }
        public bool Enabled { get; set; } = true;
        public Level Level { get; set; } = Level.Debug;
        public Level DefaultLevel { get; set; } = Level.Message;
        public List<PipeProtocolOptions> Pipe { get; } = new();
        public List<FileProtocolOptions> File { get; } = new();
        public List<ConsoleProtocolOptions> Console { get; } = new();
    }
}

namespace Microsoft.Extensions.Logging
{
    using Gurock.SmartInspect;

    public static class SmartInspectLoggingBuilderExtension
    {
        /// <summary>
        /// Applies the options to <see cref="SiAuto.Si"/> and registers the sessions that the classes take.
        /// </summary>
        public static ILoggingBuilder AddSmartInspect(this ILoggingBuilder builder, Action<SmartInspectOptions> configure)
        {
            var options = new SmartInspectOptions();
            configure?.Invoke(options);
            SiAuto.Si.AppName = options.AppName ?? SiAuto.Si.AppName;
            SiAuto.Si.Enabled = options.Enabled;
            SiAuto.Si.Level = options.Level;
            SiAuto.Si.DefaultLevel = options.DefaultLevel;
            // The console protocol shows the log in the console.
            if (options.Enabled && options.Console.Count > 0)
                builder.AddConsole();
            // The pipe protocol sends the log entries to the program that listens on the pipe.
            if (options.Enabled)
                foreach (var pipe in options.Pipe)
                    builder.Services.AddSingleton<ILoggerProvider>(new PipeLoggerProvider(options.AppName, new PipeProtocol(pipe)));
            builder.Services.AddSingleton(options);
            builder.Services.AddSingleton(typeof(ISession<>), typeof(Session<>));
            builder.Services.AddSingleton<ISession>(p => new Session<SmartInspect>(p.GetRequiredService<ILoggerFactory>()));
            return builder;
        }
    }
}
