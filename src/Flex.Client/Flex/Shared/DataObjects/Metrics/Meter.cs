namespace Flex.Shared.DataObjects.Metrics
{
    public class Meter
    {
        public string Name { get; set; }

        public Unit Unit { get; set; }

        public long Count { get; set; }

        public double MeanRate { get; set; }

        public double OneMinuteRate { get; set; }

        public double FiveMinuteRate { get; set; }

        public double FifteenMinuteRate { get; set; }
    }
}
