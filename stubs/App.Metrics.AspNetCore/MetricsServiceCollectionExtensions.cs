// Stand-in for App.Metrics.AspNetCore (not served here): the registrations of the metrics root, its
// endpoints, the request tracking and the hosted service that flushes the reporters.
using System;
using App.Metrics;
using App.Metrics.AspNetCore;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class MetricsServiceCollectionExtensions
    {
        /// <summary>
        /// The given root replaces the one that UseMetrics put in.
        /// </summary>
        public static IServiceCollection AddMetrics(this IServiceCollection services, IMetricsRoot metrics)
        {
            services.Replace(ServiceDescriptor.Singleton(metrics));
            services.Replace(ServiceDescriptor.Singleton<IMetrics>(metrics));
            return services;
        }

        /// <summary>
        /// /metrics (JSON) and /metrics-text (text), served by the pipeline that UseMetrics adds.
        /// </summary>
        public static IServiceCollection AddMetricsEndpoints(this IServiceCollection services)
        {
            services.TryAddSingleton(new MetricsEndpointsOptions());
            return services;
        }

        /// <summary>
        /// Times every request into the timer Application.HttpRequests/Transactions.
        /// </summary>
        public static IServiceCollection AddMetricsTrackingMiddleware(this IServiceCollection services)
        {
            services.TryAddSingleton(new MetricsTrackingOptions());
            return services;
        }

        public static IServiceCollection AddMetricsReportingHostedService(this IServiceCollection services)
        {
            return services.AddHostedService<MetricsReporterBackgroundService>();
        }
    }
}
