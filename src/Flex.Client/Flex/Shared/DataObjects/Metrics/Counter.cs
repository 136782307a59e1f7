namespace Flex.Shared.DataObjects.Metrics
{
    public class Counter
    {
        public string Name { get; set; }

        public Unit Unit { get; set; }

        public long Count { get; set; }
    }
}
