namespace Flex.Shared.DataObjects.Metrics
{
    public class Gauge
    {
        public string Name { get; set; }

        public Unit Unit { get; set; }

        public double Value { get; set; }
    }
}
