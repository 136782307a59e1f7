// Stand-in for App.Metrics.AspNetCore (not served here): flushes each reporter of the metrics root
// at its own interval with a snapshot of the metrics that its filter lets through.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.Metrics.Reporting;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace App.Metrics.AspNetCore
{
    public class MetricsReporterBackgroundService : BackgroundService
    {
        private readonly IMetricsRoot _metrics;
        private readonly ILogger<MetricsReporterBackgroundService> _logger;

        public MetricsReporterBackgroundService(IMetricsRoot metrics, ILogger<MetricsReporterBackgroundService> logger)
        {
            _metrics = metrics;
            _logger = logger;
        }

        protected override Task ExecuteAsync(CancellationToken stoppingToken) =>
            Task.WhenAll(_metrics.Reporters.Select(p => RunAsync(p, stoppingToken)));

        private async Task RunAsync(IReportMetrics reporter, CancellationToken stoppingToken)
        {
            using var timer = new PeriodicTimer(reporter.FlushInterval);
            while (await timer.WaitForNextTickAsync(stoppingToken).ConfigureAwait(false))
            {
                try
                {
                    var snapshot = reporter.Filter == null ? _metrics.Snapshot.Get() : _metrics.Snapshot.Get(reporter.Filter);
                    await reporter.FlushAsync(snapshot, stoppingToken).ConfigureAwait(false);
                }
                catch (Exception ex) when (ex is not OperationCanceledException)
                {
                    _logger.LogError(ex, "Flushing the metrics to {Reporter} failed", reporter.GetType().Name);
                }
            }
        }
    }
}
