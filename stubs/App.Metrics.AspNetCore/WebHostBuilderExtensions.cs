// Stand-in for App.Metrics.AspNetCore (not served here): UseMetrics puts a metrics root built by
// the served App.Metrics core into the container, unless the application registered its own, and
// adds the request tracking and the metrics endpoints that the application registered.
using App.Metrics;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace App.Metrics.AspNetCore
{
    public static class WebHostBuilderExtensions
    {
        public static IWebHostBuilder UseMetrics(this IWebHostBuilder builder)
        {
            return builder.ConfigureServices(services =>
            {
                services.TryAddSingleton<IMetricsRoot>(_ => AppMetrics.CreateDefaultBuilder().Build());
                services.TryAddSingleton<IMetrics>(p => p.GetRequiredService<IMetricsRoot>());
                services.AddTransient<IStartupFilter, MetricsStartupFilter>();
            });
        }
    }
}
