/*
 * Base class for Newtonsoft.Json converters that pick the concrete object to build from the loaded
 * JSON, then fill it through normal deserialization. Subclasses supply Create, CanConvert accepts
 * T and its subtypes, and the converter only reads.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Flex.Client.DataObjects
{
    public abstract class JsonCreationConverter<T> : JsonConverter
    {
        protected abstract T Create(Type objectType, JObject jObject);

        public override bool CanConvert(Type objectType)
        {
            return typeof(T).IsAssignableFrom(objectType);
        }

        public override bool CanWrite => false;

        public override object ReadJson(JsonReader reader, Type objectType,  object existingValue,  JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            var jObject = JObject.Load(reader);
            var target = Create(objectType, jObject);
            // Populate reads from a fresh reader over the loaded object, because JObject.Load has
            // already consumed the original reader.
            serializer.Populate(jObject.CreateReader(), target);
            return target;
        }
    }
}
