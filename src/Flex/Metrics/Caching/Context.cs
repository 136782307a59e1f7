/*
 * Groups the cached histories of one metrics context, with one list per metric kind. MetricCache
 * finds or creates a Context for each context name and hands it every incoming snapshot. Update
 * then routes each entry to the cached metric of the same kind and name, adding entries to the
 * lists but never removing them. Its result tells the caller whether the set of metrics changed.
 */
using System.Collections.Generic;
using System.Linq;
using App.Metrics.Formatters.Json;
using Flex.Metrics.Caching.DataObjects;

namespace Flex.Metrics.Caching
{
    public class Context
    {
        public string Name { get; set; }

        public List<Apdex> ApdexScores { get; } = new List<Apdex>();
        public List<Counter> Counters { get; } = new List<Counter>();
        public List<Gauge> Gauges { get; } = new List<Gauge>();
        public List<Histogram> Histograms { get; } = new List<Histogram>();
        public List<Meter> Meters { get; } = new List<Meter>();
        public List<Timer> Timers { get; } = new List<Timer>();

        /// <summary>
        /// Adds one snapshot value to each named metric and creates a history the first time a name
        /// appears. The return value is true if any new metric was created. For example, the first
        /// snapshot returns true, and a later one with the same names returns false.
        /// </summary>
        public bool Update(DataObjects.Context metric)
        {
            // Stays false unless one of the six loops below adds a new entry; a single creation in
            // any kind is enough to return true.
            var metricCreated = false;
            foreach (var item in metric.ApdexScores)
            {
                // This is a linear search with ordinal, case-sensitive string equality, and
                // matching happens within one kind only, so a counter and a gauge with the same
                // name get separate histories.
                var apdex = ApdexScores.FirstOrDefault(p => p.Name == item.Name);
                if (apdex == null)
                {
                    // New histories take the snapshot's name and unit and the default size of 100.
                    // If a name occurs twice in one snapshot, the second occurrence finds this
                    // entry and pushes a second value instead of creating another.
                    apdex = new Apdex(item.Name, item.Unit);
                    ApdexScores.Add(apdex);
                    metricCreated = true;
                }
                apdex.Update(item);
            }
            foreach(var item in metric.Counters)
            {
                var counter = Counters.FirstOrDefault(p => p.Name == item.Name);
                if (counter == null)
                {
                    counter = new Counter(item.Name, item.Unit);
                    Counters.Add(counter);
                    metricCreated = true;
                }
                counter.Update(item);
            }
            foreach(var item in metric.Gauges)
            {
                var gauge = Gauges.FirstOrDefault(p => p.Name == item.Name);
                if (gauge == null)
                {
                    gauge = new Gauge(item.Name, item.Unit);
                    Gauges.Add(gauge);
                    metricCreated = true;
                }
                gauge.Update(item);
            }
            foreach(var item in metric.Histograms)
            {
                var historgram = Histograms.FirstOrDefault(p => p.Name == item.Name);
                if (historgram == null)
                {
                    historgram = new Histogram(item.Name, item.Unit);
                    Histograms.Add(historgram);
                    metricCreated = true;
                }
                historgram.Update(item);
            }
            foreach (var item in metric.Meters)
            {
                var meter = Meters.FirstOrDefault(p => p.Name == item.Name);
                if (meter == null)
                {
                    meter = new Meter(item.Name, item.Unit);
                    Meters.Add(meter);
                    metricCreated = true;
                }
                meter.Update(item);
            }
            foreach(var item in metric.Timers)
            {
                var timer = Timers.FirstOrDefault(p => p.Name == item.Name);
                if (timer == null)
                {
                    // The timer keeps the reported unit, but its inner meter and histogram are
                    // created with the default Unit value (see Timer).
                    timer = new Timer(item.Name, item.Unit);
                    Timers.Add(timer);
                    metricCreated = true;
                }
                timer.Update(item);
            }
            
            return metricCreated;
        }
    }
}
