/*
 * Registers browser console logging: adds the provider and replaces the ILogger<> registration so
 * that injected ILogger<T> instances are BrowserConsoleLogger<T>. Returns the builder so calls can
 * be chained.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;

// ReSharper disable once CheckNamespace

namespace Flex.Client.Logging
{
    public static class BrowserConsoleLoggerFactoryExtensions
    {
        public static ILoggingBuilder AddBrowserConsole(
            this ILoggingBuilder builder)
        {
            builder.Services.AddSingleton<ILoggerProvider, BrowserConsoleLoggerProvider>();
            builder.Services.Replace(ServiceDescriptor.Singleton(typeof(ILogger<>), typeof(BrowserConsoleLogger<>)));
            return builder;
        }
    }
}
