/*
 * The SignalR reporter's constructor reads these settings once; a zero FlushInterval makes it use
 * the App.Metrics default interval.
 */
using System;
using App.Metrics.Filters;

namespace Flex.Metrics.Reporting.SignalR
{
    public class MetricsReportingSignalROptions
    {
        public TimeSpan FlushInterval { get; set; }

        public IFilterMetrics Filter { get; set; }
    }
}
