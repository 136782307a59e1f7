using System.Collections.Generic;

namespace Flex.Shared.DataObjects.Metrics
{
    /// <summary>
    /// A snapshot of the server's metrics as the system hub sends it: the contexts, each with its
    /// metrics by type.
    /// </summary>
    public class Context
    {
        public string Name { get; set; }

        public List<Context> Contexts { get; set; } = new();

        public List<Counter> Counters { get; set; } = new();

        public List<Gauge> Gauges { get; set; } = new();

        public List<Histogram> Histograms { get; set; } = new();

        public List<Meter> Meters { get; set; } = new();

        public List<Timer> Timers { get; set; } = new();
    }
}
