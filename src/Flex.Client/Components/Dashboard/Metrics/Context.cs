/*
 * Groups the client-side dashboard metrics of one named context, keeping a separate list for each
 * kind. Update merges a shared Context snapshot into these lists: each incoming metric is matched
 * by Name, created with this context as Parent if absent, and then given its new reading.
 * AssignParent sets Parent on every metric already in the lists, which matters for lists filled
 * without Parent, since both JSON serializers skip that property.
 */
using System.Collections.Generic;
using System.Linq;
using Flex.Shared.DataObjects.Metrics;

namespace Flex.Client.Components.Dashboard.Metrics
{
    public class Context
    {
        public string Name { get; set; }


        public List<Counter> Counters { get; } = new();
        public List<Gauge> Gauges { get; } = new();
        public List<Histogram> Histograms { get; } = new();
        public List<Meter> Meters { get; } = new();
        public List<Timer> Timers { get; } = new();

        public void AssignParent()
        {
            // Accepts any of the five lists as a sequence of BaseMetric so one loop serves them
            // all.
            void Assign(IEnumerable<BaseMetric> metrics)
            {
                foreach (var p in metrics)
                    p.Parent = this;
            }
            
            Assign(Counters);
            Assign(Gauges);
            Assign(Histograms);
            Assign(Meters);
            Assign(Timers);
        }

        /// <summary>
        /// Returns true only when at least one metric was newly created. A snapshot that only
        /// brings new readings for known metrics returns false.
        /// </summary>
        public bool Update(Flex.Shared.DataObjects.Metrics.Context metric)
        {
            bool metricAdded = false;

            foreach (var counter in metric.Counters)
            {
                // Matches on exact Name, and the first match wins. Each lookup scans the whole
                // list.
                var old = Counters.FirstOrDefault(p => p.Name == counter.Name);
                if (old == null)
                {
                    // A new metric gets the default capacity of 100 readings.
                    old = new Counter(counter.Name, counter.Unit)
                    {
                        Parent = this
                    };
                    Counters.Add(old);
                    metricAdded = true;
                }

                // Runs for new and existing metrics alike, so a newly created metric starts with
                // this reading instead of empty.
                old.Update(counter);
            }

            foreach (var gauge in metric.Gauges)
            {
                var old = Gauges.FirstOrDefault(p => p.Name == gauge.Name);
                if (old == null)
                {
                    old = new Gauge(gauge.Name, gauge.Unit)
                    {
                        Parent = this
                    };
                    Gauges.Add(old);
                    metricAdded = true;
                }

                old.Update(gauge);
            }


            // Histograms, meters and timers follow the same find-or-create-then-update steps as
            // counters.
            foreach (var histogram in metric.Histograms)
            {
                var old = Histograms.FirstOrDefault(p => p.Name == histogram.Name);
                if (old == null)
                {
                    old = new Histogram(histogram.Name, histogram.Unit)
                    {
                        Parent = this
                    };
                    Histograms.Add(old);
                    metricAdded = true;
                }

                old.Update(histogram);
            }


            foreach (var meter in metric.Meters)
            {
                var old = Meters.FirstOrDefault(p => p.Name == meter.Name);
                if (old == null)
                {
                    old = new Meter(meter.Name, meter.Unit)
                    {
                        Parent = this
                    };
                    Meters.Add(old);
                    metricAdded = true;
                }

                old.Update(meter);
            }

            foreach (var timer in metric.Timers)
            {
                var old = Timers.FirstOrDefault(p => p.Name == timer.Name);
                if (old == null)
                {
                    old = new Timer(timer.Name, timer.Unit)
                    {
                        Parent = this
                    };
                    Timers.Add(old);
                    metricAdded = true;
                }

                old.Update(timer);
            }

            // Stays false when every incoming name was already known, including when the snapshot
            // is empty.
            return metricAdded;
        }
    }
}
