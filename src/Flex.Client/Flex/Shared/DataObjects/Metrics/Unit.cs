namespace Flex.Shared.DataObjects.Metrics
{
    /// <summary>
    /// The unit a metric is measured in ("requests", "bytes", ...), sent as its name.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(UnitConverter))]
    public readonly struct Unit
    {
        public Unit(string name) => Name = name;

        public string Name { get; }

        public override string ToString() => Name;

        private class UnitConverter : Newtonsoft.Json.JsonConverter<Unit>
        {
            public override Unit ReadJson(Newtonsoft.Json.JsonReader reader, System.Type objectType, Unit existingValue, bool hasExistingValue, Newtonsoft.Json.JsonSerializer serializer) =>
                new(reader.Value?.ToString());

            public override void WriteJson(Newtonsoft.Json.JsonWriter writer, Unit value, Newtonsoft.Json.JsonSerializer serializer) =>
                writer.WriteValue(value.Name);
        }
    }
}
