/*
 * Keeps one named timer as three series that are pushed together: active-session counts in
 * ActiveSessions, and rate and duration summaries in the nested Meter and Histogram. Because
 * Update writes to all three in one call, entries at matching positions come from the same
 * snapshot, provided nothing else writes to the nested objects.
 */
using System;
using App.Metrics.Formatters.Json;
using Flex.Metrics.Caching.DataObjects;

namespace Flex.Metrics.Caching
{
    public class Timer : BaseMetric
    {
        public Timer() : this(100)
        {
        }

        public Timer(int maxValues) : base(maxValues)
        {
            Meter = new Meter(maxValues);
            Histogram = new Histogram(maxValues);
            ActiveSessions = new CircularBuffer<long>(maxValues);
        }

        public Timer(string name, Unit unit, int maxValues = 100) : base(name, unit, maxValues)
        {
            // The nested metrics reuse the timer's name but get default(Unit), so only the Timer
            // itself carries the reported unit.
            Meter = new Meter(name, default(Unit), maxValues);
            Histogram = new Histogram(name, default(Unit), maxValues);
            ActiveSessions = new CircularBuffer<long>(maxValues);
        }

        public CircularBuffer<long> ActiveSessions { get; }
        public DateTime LastUpdate { get; set; }
        public Meter Meter { get; }
        public Histogram Histogram { get; }

        public void Update(DataObjects.Timer timer)
        {
            ActiveSessions.PushBack(timer.ActiveSessions);
            Meter.Update(timer);
            Histogram.Update(timer);
        }
    }
}
