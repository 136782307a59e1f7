/*
 * Wraps a status, data, message and code response body. The Deserialize overloads turn the raw
 * Data token into a typed object, and the status checks compare Status against fixed strings.
 */
namespace Flex.Client.Workers.DataObjects.Responses
{
    using InfoReady;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Net.Http;


    internal class JSendResponse
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("data")]
        public JToken Data { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("code")]
        public int? Code { get; set; }

        public T Deserialize<T>()
        {
            var settings = JsonConvert.DefaultSettings();
            // Makes date strings in Data parse as DateTimeOffset, keeping their offset instead of
            // converting them to DateTime.
            settings.DateParseHandling = DateParseHandling.DateTimeOffset;

            return this.Data.ToObject<T>(JsonSerializer.CreateDefault(settings));
        }

        public T Deserialize<T>(params JsonConverter[] converters)
        {
            var settings = JsonConvert.DefaultSettings();
            settings.DateParseHandling = DateParseHandling.DateTimeOffset;

            foreach(var converter in converters)
                settings.Converters.Add(converter);

            return this.Data.ToObject<T>(JsonSerializer.CreateDefault(settings));
        }

        public bool IsSuccess()
        {
            return this.Status == "success";
        }

        public bool HasFailed()
        {
            return this.Status == "fail";
        }

        public bool HasError()
        {
            return this.Status == "error";
        }
    }
}
