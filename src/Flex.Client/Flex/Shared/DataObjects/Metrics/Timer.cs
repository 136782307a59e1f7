namespace Flex.Shared.DataObjects.Metrics
{
    public class Timer
    {
        public string Name { get; set; }

        public Unit Unit { get; set; }

        public long ActiveSessions { get; set; }

        public Histogram Histogram { get; set; }

        public Meter Rate { get; set; }
    }
}
