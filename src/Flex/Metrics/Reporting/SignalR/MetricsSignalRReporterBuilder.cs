/*
 * Registers a SignalR reporter with the App.Metrics reporting builder. The three overloads differ
 * only in how options are supplied: defaults, a ready-made object, or a callback on a fresh
 * object. Each one rejects a null reportingBuilder, builds one SignalRMetricsReporter for the hub
 * type TSystem, and returns the result of Using.
 */
using System;
using App.Metrics;
using App.Metrics.Builder;

namespace Flex.Metrics.Reporting.SignalR
{
	public static class MetricsSignalRReporterBuilder
    {
        /// <summary>
        /// Default options leave FlushInterval at zero and Filter unset, so the reporter falls back
        /// to the library's default flush interval.
        /// </summary>
        public static IMetricsBuilder OverSignalR<TSystem>(
            this IMetricsReportingBuilder reportingBuilder, Func<IServiceProvider> provider) where TSystem : Microsoft.AspNetCore.SignalR.Hub
        {
            if (reportingBuilder == null)
            {
                throw new ArgumentNullException(nameof(reportingBuilder));
            }
            var reporter = new SignalRMetricsReporter<TSystem>(new MetricsReportingSignalROptions(), provider);

            return reportingBuilder.Using(reporter);
        }

        public static IMetricsBuilder OverSignalR<TSystem>(
            this IMetricsReportingBuilder reportingBuilder,
            Func<IServiceProvider> provider,
            MetricsReportingSignalROptions options) where TSystem : Microsoft.AspNetCore.SignalR.Hub
        {
            if (reportingBuilder == null)
            {
                throw new ArgumentNullException(nameof(reportingBuilder));
            }

            // A null options object is rejected by the reporter constructor with
            // ArgumentNullException.
            var reporter = new SignalRMetricsReporter<TSystem>(options, provider);

            return reportingBuilder.Using(reporter);
        }

        public static IMetricsBuilder OverSignalR<TSystem>(
            this IMetricsReportingBuilder reportingBuilder,
            Func<IServiceProvider> provider,
            Action<MetricsReportingSignalROptions> setupAction) where TSystem : Microsoft.AspNetCore.SignalR.Hub
        {
            if (reportingBuilder == null)
            {
                throw new ArgumentNullException(nameof(reportingBuilder));
            }

            var options = new MetricsReportingSignalROptions();
            // A null setupAction is allowed and leaves the default options unchanged.
            setupAction?.Invoke(options);

            var reporter = new SignalRMetricsReporter<TSystem>(options, provider);

            return reportingBuilder.Using(reporter);
        }
    }
}
