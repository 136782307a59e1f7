/*
 * Loggers that send log entries to the browser console through a JavaScript function. The generic
 * logger, built by dependency injection for ILogger<T>, forwards every call to a factory logger
 * named after T. The factory reaches the provider, which creates the non-generic logger. That
 * logger formats each entry as JSON and invokes the script.
 */
using System;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;

// ReSharper disable once CheckNamespace

namespace Flex.Client.Logging
{
    internal class BrowserConsoleLogger<TCategoryName> : IBrowserConsoleLogger<TCategoryName>
    {
        private readonly ILogger _logger;

        public BrowserConsoleLogger(ILoggerFactory factory)
        {
            // The category is the full display name of TCategoryName, as formatted by
            // TypeNameHelper.
            Name = TypeNameHelper.GetTypeDisplayName(typeof(TCategoryName), fullName: true);
            _logger = factory.CreateLogger(Name);
        }

        public string Name { get; }

        IDisposable ILogger.BeginScope<TState>(TState state) => _logger.BeginScope(state);

        bool ILogger.IsEnabled(LogLevel logLevel) => _logger.IsEnabled(logLevel);

        void ILogger.Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter) 
            => _logger.Log(logLevel, eventId, state, exception, formatter);
    }

    internal class BrowserConsoleLogger : ILogger, IBrowserConsoleLogger
    {
        private const string LoggerFunctionName = "flex.consolelog.log";
        private readonly IJSRuntime _runtime;

        public BrowserConsoleLogger(IJSRuntime runtime, string name)
        {
            _runtime = runtime;
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public async void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            if (!IsEnabled(logLevel))
            {
                return;
            }

            if (formatter == null)
            {
                throw new ArgumentNullException(nameof(formatter));
            }

            var message = formatter(state, exception);
            // State from the extension methods is already a FormattedLogObject whose formatted
            // text is JSON; any other message is wrapped so that plain messages reach the console
            // in the same JSON shape.
            if (state is not FormattedLogObject)
            {
                message = new FormattedLogObject(Name, logLevel, message, exception).ToString();
            }

            // The method is async void, so callers do not wait for the script call, and any
            // failure from it is discarded here.
            try
            {
                await _runtime.InvokeAsync<object>(LoggerFunctionName, message);
            }
            catch { }
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            if (logLevel == LogLevel.None)
                return false;
            // Categories starting with the lowercase prefix shown are limited to Error and
            // Critical; e.g. Warning from such a category is dropped. Other categories pass every
            // level except None.
            return !Name.ToLower().StartsWith("devexpress.blazor") || logLevel >= LogLevel.Error;
        }

        public string Name { get; protected set; }

        /// <summary>
        /// Scopes are not supported; a null scope is returned.
        /// </summary>
        public IDisposable BeginScope<TState>(TState state) => null;
    }
}
