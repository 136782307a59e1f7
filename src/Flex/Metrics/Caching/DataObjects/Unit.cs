namespace Flex.Metrics.Caching.DataObjects
{
    /// <summary>
    /// The unit a metric is measured in ("requests", "bytes", ...), by its name.
    /// </summary>
    public readonly struct Unit
    {
        public Unit(string name) => Name = name;

        public string Name { get; }

        public override string ToString() => Name;

        public static implicit operator Unit(string name) => new(name);
    }
}
