/*
 * Sends each metrics snapshot that App.Metrics flushes to all clients of the hub TSystem, then
 * records it in the in-process metric cache. The service provider comes from the supplied function
 * on the first flush and is reused afterwards. As a result, the reporter can be created before the
 * container exists, while the hub context and cache are resolved on every flush.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using App.Metrics;
using App.Metrics.Filters;
using App.Metrics.Formatters;
using App.Metrics.Formatters.Json;
using App.Metrics.Formatters.Json.Extensions;
using App.Metrics.Logging;
using App.Metrics.Reporting;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Flex.Metrics.Services.Abstractions;

namespace Flex.Metrics.Reporting.SignalR
{
    public class SignalRMetricsReporter<TSystem> : IReportMetrics where TSystem : Microsoft.AspNetCore.SignalR.Hub
    {
        private static readonly ILog Logger = LogProvider.For<SignalRMetricsReporter<TSystem>>();
        private readonly Func<IServiceProvider> _providerFunc; 
        private IServiceProvider _provider;

        public SignalRMetricsReporter(
            MetricsReportingSignalROptions options,
            Func<IServiceProvider> providerFunc)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            // Negative intervals throw here; zero is accepted and replaced below by the library
            // default.
            if (options.FlushInterval < TimeSpan.Zero)
            {
                throw new InvalidOperationException($"{nameof(MetricsReportingSignalROptions.FlushInterval)} must not be less than zero");
            }

            _providerFunc = providerFunc;
            Formatter = new MetricsJsonOutputFormatter();
            FlushInterval = options.FlushInterval > TimeSpan.Zero ? options.FlushInterval : AppMetricsConstants.Reporting.DefaultFlushInterval;
            Filter = options.Filter;
        }

        public IFilterMetrics Filter { get; set; }

        public TimeSpan FlushInterval { get; set; }

        public IMetricsOutputFormatter Formatter { get; set; }

        public async Task<bool> FlushAsync(
            MetricsDataValueSource metricsData,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            if (_provider == null)
            {
                // If the function returns null, _provider stays null and the function is called
                // again on the next flush.
                _provider = _providerFunc.Invoke(); 
            }
            var hubContext = _provider?.GetService<IHubContext<TSystem>>();
            if (hubContext == null)
            {
                // Returns false to report a failed flush without sending or caching anything, for
                // example when no hub context is registered.
                return false;
            }

            var cache = _provider?.GetService<IMetricCache>();

            Logger.Trace($"Flushing metrics snapshot");

            var data = metricsData.ToMetric();
            // Clients receive the snapshot through a method named "OnMetrics". The cache is
            // updated only after the send completes, so an exception or cancellation during the
            // send leaves it unchanged.
            await hubContext.Clients.All.SendCoreAsync("OnMetrics", new object[] { data }, cancellationToken);
            cache.Store(data);

            Logger.Trace($"Successfully flushed metrics snapshot");
            return true;
        }
    }
}
