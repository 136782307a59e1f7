// Stand-in for App.Metrics.AspNetCore.Health (not served here): the health checks are ASP.NET Core's
// (IHealthCheck), found in the loaded assemblies; their results are published into the metrics
// root as gauges (context Application.Health: 1 healthy, 0.5 degraded, 0 unhealthy).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.Metrics.Gauge;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Diagnostics.HealthChecks;

namespace App.Metrics.Health
{
    public static class AppMetricsHealth
    {
        public static IHealthBuilder CreateDefaultBuilder() => new HealthBuilder();
    }

    public interface IHealthRoot
    {
        IReadOnlyCollection<Type> Checks { get; }

        /// <summary>Where the results are reported; none unless Report.ToMetrics named it.</summary>
        IMetrics Metrics { get; }
    }

    public interface IHealthBuilder
    {
        HealthCheckBuilder HealthChecks { get; }

        HealthReportingBuilder Report { get; }

        IHealthRoot BuildAndAddTo(IServiceCollection services);
    }

    public class HealthBuilder : IHealthBuilder, IHealthRoot
    {
        internal readonly List<Type> Checks = new();

        public HealthCheckBuilder HealthChecks => new(this);

        public HealthReportingBuilder Report => new(this);

        public IMetrics Metrics { get; internal set; }

        IReadOnlyCollection<Type> IHealthRoot.Checks => Checks;

        public IHealthRoot BuildAndAddTo(IServiceCollection services)
        {
            services.TryAddSingleton<IHealthRoot>(this);
            return this;
        }
    }

    public class HealthCheckBuilder
    {
        private readonly HealthBuilder _builder;

        internal HealthCheckBuilder(HealthBuilder builder) => _builder = builder;

        /// <summary>
        /// Registers every concrete IHealthCheck of the loaded assemblies under its type name.
        /// </summary>
        public IHealthBuilder RegisterFromAssembly(IServiceCollection services)
        {
            var checks = services.AddHealthChecks();
            var types = AppDomain.CurrentDomain.GetAssemblies()
                .Where(p => !p.IsDynamic)
                .SelectMany(p => { try { return p.GetExportedTypes(); } catch { return Array.Empty<Type>(); } })
                .Where(p => p.IsClass && !p.IsAbstract && !p.ContainsGenericParameters && typeof(IHealthCheck).IsAssignableFrom(p));
            foreach (var type in types)
            {
                _builder.Checks.Add(type);
                checks.Add(new HealthCheckRegistration(type.Name, s => (IHealthCheck)ActivatorUtilities.CreateInstance(s, type), null, null));
            }
            return _builder;
        }
    }

    public class HealthReportingBuilder
    {
        internal readonly HealthBuilder Builder;

        internal HealthReportingBuilder(HealthBuilder builder) => Builder = builder;
    }

    /// <summary>
    /// Writes each result of a health report into the metrics of the health root.
    /// </summary>
    public class MetricsHealthCheckPublisher : IHealthCheckPublisher
    {
        private readonly IHealthRoot _root;

        public MetricsHealthCheckPublisher(IHealthRoot root) => _root = root;

        public Task PublishAsync(HealthReport report, CancellationToken cancellationToken)
        {
            if (_root.Metrics == null)
                return Task.CompletedTask;

            foreach (var (name, entry) in report.Entries)
                _root.Metrics.Measure.Gauge.SetValue(new GaugeOptions { Context = "Application.Health", Name = name },
                    entry.Status switch { HealthStatus.Healthy => 1, HealthStatus.Degraded => 0.5, _ => 0 });

            return Task.CompletedTask;
        }
    }
}

namespace App.Metrics.Health.Reporting.Metrics
{
    public static class HealthReportingBuilderExtensions
    {
        public static IHealthBuilder ToMetrics(this HealthReportingBuilder reportingBuilder, IMetrics metrics)
        {
            reportingBuilder.Builder.Metrics = metrics ?? throw new ArgumentNullException(nameof(metrics));
            return reportingBuilder.Builder;
        }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    using App.Metrics.Health;

    public static class HealthServiceCollectionExtensions
    {
        public static IServiceCollection AddHealth(this IServiceCollection services, IHealthRoot health)
        {
            services.TryAddSingleton(health);
            return services;
        }

        /// <summary>
        /// The options of the health endpoint, which the host maps itself (MapHealthChecks).
        /// </summary>
        public static IServiceCollection AddHealthEndpoints(this IServiceCollection services)
        {
            services.AddHealthChecks();
            return services;
        }

        /// <summary>
        /// ASP.NET Core's health check publisher runs the checks on its schedule; this one hands
        /// their results to the metrics.
        /// </summary>
        public static IServiceCollection AddAppMetricsHealthPublishing(this IServiceCollection services)
        {
            services.AddHealthChecks();
            services.TryAddEnumerable(ServiceDescriptor.Singleton<IHealthCheckPublisher, MetricsHealthCheckPublisher>());
            return services;
        }
    }
}
