/*
 * Logging extensions that take an arbitrary object instead of a message template, with a data-only
 * overload and an exception-plus-data overload for each level. Each one routes to Log. Log wraps
 * the data, level, category and exception in a FormattedLogObject and hands it to the logger's own
 * Log along with the shared MessageFormatter. By default that formatter turns the object into
 * JSON.
 */
using System;
using System.Diagnostics;
using Microsoft.Extensions.Logging;

// ReSharper disable once CheckNamespace

namespace Flex.Client.Logging
{
    public static class BrowserConsoleLoggerExtensions
    {
        public static void LogDebug<T>(this ILogger logger, T data) where T : class => Log(logger, LogLevel.Debug, data: data);

        public static void LogDebug<T>(this ILogger logger, Exception exception, T data)
        where T : class
            => Log(logger, LogLevel.Debug, exception, data);

        public static void LogTrace<T>(this ILogger logger, T data) where T : class => Log(logger, LogLevel.Trace, data: data);

        public static void LogTrace<T>(this ILogger logger, Exception exception, T data)
            where T : class
            => Log(logger, LogLevel.Trace, exception, data);

        public static void LogInformation<T>(this ILogger logger, Exception exception, T data)
            where T : class
            => Log(logger, LogLevel.Information, exception, data);

        public static void LogInformation<T>(this ILogger logger, T data) where T : class => Log(logger, LogLevel.Information, data: data);

        public static void LogWarning<T>(this ILogger logger, T data) where T : class => Log(logger, LogLevel.Warning, data: data);

        public static void LogWarning<T>(this ILogger logger, Exception exception, T data)
            where T : class
            => Log(logger, LogLevel.Warning, exception, data);

        public static void LogError<T>(this ILogger logger, T data) where T : class => Log(logger, LogLevel.Error, data: data);

        /// <summary>
        /// Only this level demystifies the exception before logging; FormattedLogObject demystifies
        /// it again when it serializes.
        /// </summary>
        public static void LogError<T>(this ILogger logger, Exception exception, T data)
            where T : class
            => Log(logger, LogLevel.Error, exception.Demystify(), data);

        public static void LogCritical<T>(this ILogger logger, T data) where T : class => Log(logger, LogLevel.Critical, data: data);

        public static void LogCritical<T>(this ILogger logger, Exception exception, T data)
            where T : class
            => Log(logger, LogLevel.Critical, exception, data);

        /// <summary>
        /// Same as the four-argument Log, with no exception.
        /// </summary>
        public static void Log<T>(this ILogger logger, LogLevel logLevel, T data) where T : class
        {
            Log(logger, logLevel, null, data);
        }

        public static void Log<T>(this ILogger logger, LogLevel logLevel, Exception? exception, T data)
            where T : class
        {
            // Only loggers implementing IBrowserConsoleLogger are written to, because their Name
            // supplies the category; any other ILogger silently drops the entry.
            if (logger is not IBrowserConsoleLogger l)
            {
                return;
            }

            var messageFunc = MessageFormatter; // this is set to default or to a user-defined func
            // The event id is always 0 here.
            logger.Log(logLevel, 0, new FormattedLogObject(l.Name, logLevel, data, exception), exception, messageFunc);
        }

        private static string InternalMessageFormatterFunc(object state, Exception error)
        {
            try
            {
                return state.ToString();
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// The delegate used to create output message.
        /// Can be re-defined for example if app wants to use non-string messages that are passed to <see cref="Log{T}(ILogger,LogLevel,T)"/>
        /// </summary>
        public static Func<object, Exception, string> MessageFormatter = InternalMessageFormatterFunc;
    }
}
