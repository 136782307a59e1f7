// Stand-in for App.Metrics.Reporting.TextFile (not served here): each flush writes the snapshot as
// text (the served App.Metrics.Formatters.Ascii) into one file, made with its folder when missing.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using App.Metrics.Builder;
using App.Metrics.Filters;
using App.Metrics.Formatters;
using App.Metrics.Formatters.Ascii;
using App.Metrics.Reporting;

namespace App.Metrics
{
    public static class MetricsTextFileReporterBuilder
    {
        public static IMetricsBuilder ToTextFile(this IMetricsReportingBuilder reportingBuilder, string output, TimeSpan flushInterval)
        {
            if (reportingBuilder == null)
                throw new ArgumentNullException(nameof(reportingBuilder));

            return reportingBuilder.Using(new TextFileMetricsReporter(output, flushInterval));
        }
    }

    public class TextFileMetricsReporter : IReportMetrics
    {
        private readonly string _output;

        public TextFileMetricsReporter(string output, TimeSpan flushInterval)
        {
            _output = output ?? throw new ArgumentNullException(nameof(output));
            FlushInterval = flushInterval;
            Formatter = new MetricsTextOutputFormatter();
        }

        public IFilterMetrics Filter { get; set; }

        public TimeSpan FlushInterval { get; set; }

        public IMetricsOutputFormatter Formatter { get; set; }

        public async Task<bool> FlushAsync(MetricsDataValueSource metricsData, CancellationToken cancellationToken = default)
        {
            var folder = Path.GetDirectoryName(_output);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);

            using var stream = File.Create(_output);
            await Formatter.WriteAsync(stream, metricsData, cancellationToken);
            return true;
        }
    }
}
