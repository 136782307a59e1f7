// Stand-in for the SmartInspect logging library (not served here). A session hands every call on to
// Microsoft.Extensions.Logging; the levels map onto the LogLevel of that library.
using System.Collections;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Gurock.SmartInspect
{
    public enum Level { Debug, Verbose, Message, Warning, Error, Fatal, Control, Profiler, Profile, Default }

    public enum SourceId { Html, JavaScript, VbScript, Perl, Sql, Ini, Python, Xml }

    /// <summary>The logging host: holds whether logging is on and the logger factory sessions write to.</summary>
    public class SmartInspect
    {
        public SmartInspect(string appName) { AppName = appName; }
        public string AppName { get; set; }
        /// <summary>
        /// This stub has logging on by default. In SmartInspect a new instance is off until Enabled
        /// is set, so a session writes nothing unless the host enables it. AddSmartInspect
        /// overwrites the value with the option's own default of true.
        /// </summary>
        public bool Enabled { get; set; } = true;
        public Level Level { get; set; } = Level.Debug;
        public Level DefaultLevel { get; set; } = Level.Message;
        public ILoggerFactory LoggerFactory { get; set; }
    }

    public static class SiAuto
    {
        public static SmartInspect Si { get; } = new SmartInspect("Auto");
        public static Session Main { get; } = new Session(Si, "Main");
    }

    public interface ISession
    {
        Level Level { get; set; }
        System.Drawing.Color Color { get; set; }
        void EnterProcess(string name);
        void LeaveProcess(string name);
        void EnterMethod([CallerMemberName] string name = "");
        void EnterMethod(Level level, [CallerMemberName] string name = "");
        void EnterMethod(Level level, object instance, [CallerMemberName] string name = "");
        void LeaveMethod([CallerMemberName] string name = "");
        void LeaveMethod(Level level, [CallerMemberName] string name = "");
        void LeaveMethod(Level level, object instance, [CallerMemberName] string name = "");
        IDisposable TrackMethod([CallerMemberName] string name = "");
        IDisposable TrackMethod(Level level, [CallerMemberName] string name = "");
        IDisposable TrackMethod(object instance, [CallerMemberName] string name = "");
        IDisposable TrackMethod(Level level, object instance, [CallerMemberName] string name = "");
        IDisposable TraceMethodInOut<T>([CallerMemberName] string name = "");
        void LogMessage(string message, params object[] args);
        void LogVerbose(string message, params object[] args);
        void LogDebug(string message, params object[] args);
        void LogWarning(string message, params object[] args);
        void LogError(string message, params object[] args);
        void LogFatal(string message, params object[] args);
        void LogException(Exception exception);
        void LogException(string title, Exception exception);
        void LogString(string name, string value);
        void LogString(Level level, string name, string value);
        void LogString(Level level, string name, string value, string contentType);
        void LogGuid(string name, Guid value);
        void LogGuid(Level level, string name, Guid value);
        void LogGuid(string name, Guid? value);
        void LogGuid(Level level, string name, Guid? value);
        void LogInt(string name, int value);
        void LogInt(Level level, string name, int value);
        void LogLong(string name, long value);
        void LogLong(Level level, string name, long value);
        void LogBool(string name, bool value);
        void LogBool(Level level, string name, bool value);
        void LogDateTime(string name, DateTime value);
        void LogDateTime(Level level, string name, DateTime value);
        void LogValue(string name, object value);
        void LogValue(Level level, string name, object value);
        void LogObject(string title, object instance);
        void LogObject(Level level, string title, object instance);
        void LogSerialized(string title, object instance);
        void LogArray(string title, IEnumerable items);
        void LogArray(Level level, string title, IEnumerable items);
        void LogCollection(string title, IEnumerable items);
        void LogCollection(Level level, string title, IEnumerable items);
        void LogEnumerable(string title, IEnumerable items);
        void LogEnumerable(Level level, string title, IEnumerable items);
        void LogSource(string title, string source, SourceId id);
        void LogSource(Level level, string title, string source, SourceId id);
        void LogSourceStream(Level level, string title, Stream source, SourceId id);
    }

    public interface ISession<out T> : ISession
    {
    }

    public class Session : ISession
    {
        private readonly SmartInspect _parent;
        private ILogger _logger;

        public Session(SmartInspect parent, string name)
        {
            _parent = parent ?? SiAuto.Si;
            Name = name;
        }

        public string Name { get; }
        public Level Level { get; set; } = Level.Debug;
        public System.Drawing.Color Color { get; set; } = System.Drawing.Color.Transparent;

        private ILogger Logger => _logger ??= _parent.LoggerFactory?.CreateLogger(Name ?? "SmartInspect")
                                             ?? (ILogger)NullLogger.Instance;

        private void Write(Level level, string message, Exception exception = null)
        {
            if (!_parent.Enabled || level < Level || (level <= Level.Fatal && level < _parent.Level))
                return;
            var logLevel = level switch
            {
                Level.Debug => LogLevel.Debug,
                Level.Verbose or Level.Profiler or Level.Profile => LogLevel.Trace,
                Level.Warning => LogLevel.Warning,
                Level.Error => LogLevel.Error,
                Level.Fatal => LogLevel.Critical,
                _ => LogLevel.Information
            };
            Logger.Log(logLevel, exception, "{Message}", message);
        }

        /// <summary>
        /// A log call never throws: a message that is not a composite format (e.g. "{clientId} found")
        /// is written with its arguments after it.
        /// </summary>
        private static string Format(string message, object[] args)
        {
            if (args == null || args.Length == 0)
                return message;
            try
            {
                return string.Format(message, args);
            }
            catch (FormatException)
            {
                return message + " " + Join(args);
            }
        }

        private static string Join(IEnumerable items) =>
            items == null ? "<null>" : string.Join(", ", items.Cast<object>());

        private Level Fix(Level level) => level == Level.Default ? _parent.DefaultLevel : level;

        private static string Method(object instance, string name) =>
            instance == null ? name : instance is string s ? s + "." + name : instance.GetType().Name + "." + name;

        public void EnterProcess(string name) => Write(Level.Message, "Enter process: " + name);
        public void LeaveProcess(string name) => Write(Level.Message, "Leave process: " + name);
        public void EnterMethod([CallerMemberName] string name = "") => EnterMethod(_parent.DefaultLevel, null, name);
        public void EnterMethod(Level level, [CallerMemberName] string name = "") => EnterMethod(level, null, name);
        /// <summary>
        /// SmartInspect's EnterMethod and LeaveMethod send their own entry types and a process-flow
        /// entry, which its viewer uses for indentation and call tracking. This stub only writes a
        /// plain "Enter:" or "Leave:" line at the given level, with Default replaced by the host's
        /// DefaultLevel.
        /// </summary>
        public void EnterMethod(Level level, object instance, [CallerMemberName] string name = "") =>
            Write(Fix(level), "Enter: " + Method(instance, name));
        public void LeaveMethod([CallerMemberName] string name = "") => LeaveMethod(_parent.DefaultLevel, null, name);
        public void LeaveMethod(Level level, [CallerMemberName] string name = "") => LeaveMethod(level, null, name);
        public void LeaveMethod(Level level, object instance, [CallerMemberName] string name = "") =>
            Write(Fix(level), "Leave: " + Method(instance, name));
        public IDisposable TrackMethod([CallerMemberName] string name = "") => TrackMethod(_parent.DefaultLevel, null, name);
        public IDisposable TrackMethod(Level level, [CallerMemberName] string name = "") => TrackMethod(level, null, name);
        public IDisposable TrackMethod(object instance, [CallerMemberName] string name = "") => TrackMethod(_parent.DefaultLevel, instance, name);
        public IDisposable TrackMethod(Level level, object instance, [CallerMemberName] string name = "")
        {
            EnterMethod(level, instance, name);
            return new Tracker(() => LeaveMethod(level, instance, name));
        }

        public IDisposable TraceMethodInOut<T>([CallerMemberName] string name = "") => TrackMethod(name);

        public void LogMessage(string message, params object[] args) => Write(Level.Message, Format(message, args));
        public void LogVerbose(string message, params object[] args) => Write(Level.Verbose, Format(message, args));
        public void LogDebug(string message, params object[] args) => Write(Level.Debug, Format(message, args));
        public void LogWarning(string message, params object[] args) => Write(Level.Warning, Format(message, args));
        public void LogError(string message, params object[] args) => Write(Level.Error, Format(message, args));
        public void LogFatal(string message, params object[] args) => Write(Level.Fatal, Format(message, args));
        public void LogException(Exception exception) => Write(Level.Error, exception?.Message, exception);
        public void LogException(string title, Exception exception) => Write(Level.Error, title, exception);
        public void LogString(string name, string value) => LogString(_parent.DefaultLevel, name, value);
        public void LogString(Level level, string name, string value) => Write(Fix(level), name + " = \"" + value + "\"");
        public void LogString(Level level, string name, string value, string contentType) => LogString(level, name, value);
        public void LogGuid(string name, Guid value) => LogValue(name, value);
        public void LogGuid(Level level, string name, Guid value) => LogValue(level, name, value);
        public void LogGuid(string name, Guid? value) => LogValue(name, value);
        public void LogGuid(Level level, string name, Guid? value) => LogValue(level, name, value);
        public void LogInt(string name, int value) => LogValue(name, value);
        public void LogInt(Level level, string name, int value) => LogValue(level, name, value);
        public void LogLong(string name, long value) => LogValue(name, value);
        public void LogLong(Level level, string name, long value) => LogValue(level, name, value);
        public void LogBool(string name, bool value) => LogValue(name, value);
        public void LogBool(Level level, string name, bool value) => LogValue(level, name, value);
        public void LogDateTime(string name, DateTime value) => LogValue(name, value);
        public void LogDateTime(Level level, string name, DateTime value) => LogValue(level, name, value);
        public void LogValue(string name, object value) => LogValue(_parent.DefaultLevel, name, value);
        public void LogValue(Level level, string name, object value) => Write(Fix(level), name + " = " + (value ?? "<null>"));
        public void LogObject(string title, object instance) => LogObject(_parent.DefaultLevel, title, instance);
        /// <summary>
        /// SmartInspect's LogObject lists the object's fields and properties by reflection. This
        /// stub writes only the object's ToString text after the title, so a type without its own
        /// ToString shows as its type name.
        /// </summary>
        public void LogObject(Level level, string title, object instance) => Write(Fix(level), title + ": " + instance);
        public void LogSerialized(string title, object instance) =>
            Write(_parent.DefaultLevel, title + ": " + System.Text.Json.JsonSerializer.Serialize(instance));
        public void LogArray(string title, IEnumerable items) => LogArray(_parent.DefaultLevel, title, items);
        public void LogArray(Level level, string title, IEnumerable items) => Write(Fix(level), title + ": " + Join(items));
        public void LogCollection(string title, IEnumerable items) => LogArray(title, items);
        public void LogCollection(Level level, string title, IEnumerable items) => LogArray(level, title, items);
        public void LogEnumerable(string title, IEnumerable items) => LogArray(title, items);
        public void LogEnumerable(Level level, string title, IEnumerable items) => LogArray(level, title, items);
        public void LogSource(string title, string source, SourceId id) => LogSource(_parent.DefaultLevel, title, source, id);
        /// <summary>
        /// SmartInspect shows logged source in a viewer that the SourceId selects, with syntax
        /// highlighting. Here the id only adds its name in parentheses to a plain text line.
        /// </summary>
        public void LogSource(Level level, string title, string source, SourceId id) => Write(Fix(level), title + " (" + id + "): " + source);
        public void LogSourceStream(Level level, string title, Stream source, SourceId id)
        {
            var position = source.CanSeek ? source.Position : 0;
            var text = new StreamReader(source, leaveOpen: true).ReadToEnd();
            if (source.CanSeek) source.Position = position;
            LogSource(level, title, text, id);
        }

        private sealed class Tracker : IDisposable
        {
            private Action _leave;
            public Tracker(Action leave) { _leave = leave; }
            public void Dispose() { _leave?.Invoke(); _leave = null; }
        }
    }

    public class Session<T> : Session, ISession<T>
    {
        public Session(SmartInspect parent, string name, object reserved) : base(parent, name ?? typeof(T).FullName)
        {
        }

        /// <summary>Used by the container: the session writes to the host's logger factory.</summary>
        public Session(ILoggerFactory loggerFactory) : base(Attach(loggerFactory), typeof(T).FullName)
        {
        }

        private static SmartInspect Attach(ILoggerFactory loggerFactory)
        {
            SiAuto.Si.LoggerFactory ??= loggerFactory;
            return SiAuto.Si;
        }
    }
}
