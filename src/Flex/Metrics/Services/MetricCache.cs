/*
 * Keeps every Context seen by this instance, one per context name. Store walks each context in a
 * snapshot, creates a Context the first time its name appears, and lets Context.Update append the
 * values. Cache exposes the same collection, and ConcurrentBag does not guarantee its enumeration
 * order.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Flex.Metrics.Caching;
using Flex.Metrics.Services.Abstractions;
using App.Metrics.Formatters.Json;

namespace Flex.Metrics.Services
{
    public class MetricCache : IMetricCache
    {
        private readonly ConcurrentBag<Context> _cache = new ConcurrentBag<Context>();

        public IEnumerable<Context> Cache => _cache;

        public void Store(MetricData data)
        {
            foreach (var item in data.Contexts)
            {
                var cache = _cache.FirstOrDefault(p => p.Name == item.Context);
                if (cache == null)
                {
                    cache = new Context()
                    {
                        Name = item.Context
                    };
                    _cache.Add(cache);
                }

                cache.Update(item);
            }
        }
    }
}
