using System.Collections.Generic;
using App.Metrics.Formatters.Json;
using Flex.Metrics.Caching;

namespace Flex.Metrics.Services.Abstractions
{
    /// <summary>
    /// The history of the metrics snapshots that the reporters flushed, by context.
    /// </summary>
    public interface IMetricCache
    {
        IEnumerable<Context> Cache { get; }

        void Store(MetricData data);
    }
}
