// Stand-in for App.Metrics.AspNetCore (not served here): the request tracking and the metrics
// endpoints at the start of the pipeline, each when it was registered.
using System;
using App.Metrics.Formatters.Ascii;
using App.Metrics.Formatters.Json;
using App.Metrics.Timer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace App.Metrics.AspNetCore
{
    public class MetricsEndpointsOptions
    {
        public string MetricsEndpoint { get; set; } = "/metrics";
        public string MetricsTextEndpoint { get; set; } = "/metrics-text";
    }

    public class MetricsTrackingOptions
    {
        public TimerOptions Transactions { get; set; } = new TimerOptions { Context = "Application.HttpRequests", Name = "Transactions" };
    }

    internal class MetricsStartupFilter : IStartupFilter
    {
        public Action<IApplicationBuilder> Configure(Action<IApplicationBuilder> next) => app =>
        {
            var metrics = app.ApplicationServices.GetRequiredService<IMetricsRoot>();

            var tracking = app.ApplicationServices.GetService<MetricsTrackingOptions>();
            // Every request is timed only into the single transactions timer. App.Metrics'
            // tracking middleware also records error rates, Apdex scores, active requests and
            // per-endpoint timers.
            if (tracking != null)
                app.Use(async (context, nextMiddleware) =>
                {
                    using (metrics.Measure.Timer.Time(tracking.Transactions))
                        await nextMiddleware();
                });

            var endpoints = app.ApplicationServices.GetService<MetricsEndpointsOptions>();
            if (endpoints != null)
            {
                app.Map(endpoints.MetricsEndpoint, p => p.Run(context => Write(context, metrics, new MetricsJsonOutputFormatter())));
                app.Map(endpoints.MetricsTextEndpoint, p => p.Run(context => Write(context, metrics, new MetricsTextOutputFormatter())));
            }

            next(app);
        };

        /// <summary>
        /// The formatters write synchronously (and may close the stream), so the snapshot is
        /// formatted in memory first.
        /// </summary>
        private static async System.Threading.Tasks.Task Write(HttpContext context, IMetricsRoot metrics, Formatters.IMetricsOutputFormatter formatter)
        {
            using var buffer = new System.IO.MemoryStream();
            await formatter.WriteAsync(buffer, metrics.Snapshot.Get(), context.RequestAborted);
            context.Response.ContentType = formatter.MediaType.ContentType;
            await context.Response.Body.WriteAsync(buffer.ToArray(), context.RequestAborted);
        }
    }
}
