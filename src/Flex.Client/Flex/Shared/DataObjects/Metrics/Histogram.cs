namespace Flex.Shared.DataObjects.Metrics
{
    public class Histogram
    {
        public string Name { get; set; }

        public Unit Unit { get; set; }

        public long Count { get; set; }

        public double LastValue { get; set; }

        public double Max { get; set; }

        public double Mean { get; set; }

        public double Median { get; set; }

        public double Min { get; set; }

        public double Percentile75 { get; set; }

        public double Percentile95 { get; set; }

        public double Percentile98 { get; set; }

        public double Percentile99 { get; set; }

        public double Percentile999 { get; set; }

        public double StdDev { get; set; }

        public double Sum { get; set; }
    }
}
