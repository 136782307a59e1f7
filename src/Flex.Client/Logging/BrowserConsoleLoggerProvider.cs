/*
 * Logger provider that builds a new BrowserConsoleLogger for each requested category. The service
 * provider supplies the logger's other constructor arguments, such as the JavaScript runtime.
 */
using System;
using System.Collections.Concurrent;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Flex.Client.Logging
{
    [ProviderAlias("BrowserConsole")]
    internal class BrowserConsoleLoggerProvider : ILoggerProvider
    {
        private readonly IServiceProvider _serviceProvider;

        public BrowserConsoleLoggerProvider(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }
        public ILogger CreateLogger(string categoryName)
        {
            // Names that are only whitespace are also rejected with an ArgumentNullException.
            if (string.IsNullOrWhiteSpace(categoryName))
            {
                throw new ArgumentNullException(nameof(categoryName));
            }

            return ActivatorUtilities.CreateInstance<BrowserConsoleLogger>(_serviceProvider, categoryName);
        }

        /// <summary>
        /// The provider holds no resources, so disposal does nothing.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
