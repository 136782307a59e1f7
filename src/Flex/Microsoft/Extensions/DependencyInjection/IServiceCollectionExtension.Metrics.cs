/*
 * Wires App.Metrics and App.Metrics health into the service collection. It picks a log folder by
 * operating system and registers the metric cache that the SignalR reporter resolves. It then
 * builds a metrics root that reports to a text file and to SystemHub clients. Health checks are
 * built afterwards and report into that same root, so the metrics must be built before the health
 * builder runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using App.Metrics;
using App.Metrics.AspNetCore;
using App.Metrics.Filtering;
using App.Metrics.Formatters.Json;
using App.Metrics.Health;
using App.Metrics.Health.Reporting.Metrics;
using Flex.Metrics.Reporting.SignalR;
using Flex.Metrics.Services;
using Flex.Metrics.Services.Abstractions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Flex.SignalR;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Primitives;
using Flex.Common;
using Microsoft.Extensions.DependencyModel;

namespace Microsoft.Extensions.DependencyInjection
{
	public static partial class IServiceCollectionExtension
	{
		public static IServiceCollection AddFlexMetrics(this IServiceCollection services, Func<IServiceProvider> provider)
        {
            // On Windows the folder sits under the shared documents directory; elsewhere it is a
            // logs folder below the current working directory.
            var logPath = EnvironmentInfo.OsInfo.IsWindows
                ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), @"Contoso Labs, Inc\Flex\Log Files")
                : Path.Join(Directory.GetCurrentDirectory(), "logs");

            services.AddSingleton<IMetricCache, MetricCache>();

            var metrics = AppMetrics.CreateDefaultBuilder()
	            .Report.ToTextFile(Path.Combine(logPath, "metrics.txt"), TimeSpan.FromSeconds(20))
                .Report.OverSignalR<SystemHub>(provider)
                .Build();
            
            services.AddMetrics(metrics);
            services.AddMetricsEndpoints();
            services.AddMetricsTrackingMiddleware();

            // RegisterFromAssembly scans for health check types, and Report.ToMetrics publishes
            // their results into the metrics root built above.
            var healthcheck = AppMetricsHealth.CreateDefaultBuilder()
                           .HealthChecks.RegisterFromAssembly(services)
                           .Report.ToMetrics(metrics)
                           .BuildAndAddTo(services);
            services.AddHealthChecks();
            services.AddHealth(healthcheck);
            services.AddHealthEndpoints();
            // This App.Metrics hosted service runs the registered reporters on their flush
            // intervals.
            services.AddMetricsReportingHostedService();
            services.AddAppMetricsHealthPublishing();

			return services;
        }
	}
}
