/*
 * Combines a Meter, a Histogram and an ActiveSessions buffer, all sized by the same maxValues;
 * Update feeds one shared-model timer to all three in turn.
 */
namespace Flex.Client.Components.Dashboard.Metrics;

public class Timer : BaseMetric
{
    public Timer()
        : this(100)
    {
    }

    public Timer(int maxValues) : base(maxValues)
    {
        Meter = new Meter(maxValues);
        Histogram = new Histogram(maxValues);
        ActiveSessions = new CircularMetricBuffer<long>(maxValues, Array.Empty<long>());
    }

    public Timer(string name, Flex.Shared.DataObjects.Metrics.Unit unit, int maxValues = 100) : base(name, unit, maxValues)
    {
        // The children take the timer's name but the default Unit rather than the unit passed in.
        Meter = new Meter(name, default, maxValues);
        Histogram = new Histogram(name, default, maxValues);
        ActiveSessions = new CircularMetricBuffer<long>(maxValues, Array.Empty<long>());
    }

    public CircularMetricBuffer<long> ActiveSessions { get; }

    public DateTime LastUpdate { get; set; }

    public Meter Meter { get; }

    public Histogram Histogram { get; }

    public void Update(Flex.Shared.DataObjects.Metrics.Timer timer)
    {
        // LastUpdate is not changed by Update.
        ActiveSessions.PushBack(timer.ActiveSessions);
        Meter.Update(timer);
        Histogram.Update(timer);
    }
}
