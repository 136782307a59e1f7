using System;
using Flex.Client.DataObjects.Responses;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Flex.Client.DataObjects.Responses
{
    /// <summary>
    /// Each property carries both Newtonsoft and System.Text.Json names, so the same JSON keys map
    /// under either serializer.
    /// </summary>
    public class JSendResponse
    {
        [JsonProperty("status")]
        [System.Text.Json.Serialization.JsonPropertyName("status")]
        public string Status { get; set; }


        [JsonProperty("data")]
        [System.Text.Json.Serialization.JsonPropertyName("data")]
        public JToken Data { get; set; }


        [JsonProperty("message")]
        [System.Text.Json.Serialization.JsonPropertyName("message")]
        public string Message { get; set; }


        /// <summary>
        /// Nullable so a reply without a code keeps null instead of zero.
        /// </summary>
        [JsonProperty("code")]
        [System.Text.Json.Serialization.JsonPropertyName("code")]
        public int? Code { get; set; }


        [JsonProperty("exception")]
        [System.Text.Json.Serialization.JsonPropertyName("exception")]
        public string Exception { get; set; }


        [JsonProperty("formatted")]
        [System.Text.Json.Serialization.JsonPropertyName("formatted")]
        public string FormattedException { get; set; }


        // Methods
        /// <summary>
        /// Transforms the JSON data into the specified type. If the value to be transformed is null,
        /// delegate returning the default object (if specified) shall be returned.
        /// </summary>
        /// <typeparam name="T">Type of the casting result</typeparam>
        /// <param name="getDefault">If the JSON data field is null, this delegate is invoked to get the result instead of a nullptr.</param>
        public T Deserialize<T>(Func<T> getDefault)
        {
            // A missing property and a JSON null literal are both treated as no data; getDefault
            // must not be null here.
            if (Data is null || Data.Type is JTokenType.Null)
                return getDefault.Invoke();

            // JsonConvert.DefaultSettings must be assigned at startup; invoking it unassigned
            // throws.
            var settings = Newtonsoft.Json.JsonConvert.DefaultSettings();
            settings.DateParseHandling = DateParseHandling.DateTime;

            return Data.ToObject<T>(JsonSerializer.CreateDefault(settings));
        }

        /// <summary>
        /// Transforms the JSON data into the specified type. If the value to be transformed is null,
        /// the default result will be returned instead (if specified).
        /// </summary>
        /// <typeparam name="T">Type of the casting result</typeparam>
        public T Deserialize<T>(T defaultValue = default)
        {
            if (Data is null || Data.Type == JTokenType.Null)
                return defaultValue;

            var settings = Newtonsoft.Json.JsonConvert.DefaultSettings();
            settings.DateParseHandling = DateParseHandling.DateTime;

            return Data.ToObject<T>(JsonSerializer.CreateDefault(settings));
        }

        /// <summary>
        /// Transforms the JSON data into the specified type. If the value to be transformed is null,
        /// the default result will be returned instead (if specified).
        /// </summary>
        /// <typeparam name="T">Type of the casting result</typeparam>
        public T Deserialize<T>(T defaultValue = default, params JsonConverter[] converters)
        {
            
            if (Data is null || Data.Type is JTokenType.Null)
                return defaultValue;

            var settings = Newtonsoft.Json.JsonConvert.DefaultSettings();
            settings.DateParseHandling = DateParseHandling.DateTime;

            // Added converters come after any default ones, and Newtonsoft uses the first
            // converter that can handle a type.
            foreach (JsonConverter converter in converters)
                settings.Converters.Add(converter);

            return Data.ToObject<T>(JsonSerializer.CreateDefault(settings));
        }




        /// <summary>
        /// Case-sensitive exact comparisons; a null Status makes all three checks return false.
        /// </summary>
        public bool IsSuccess() => Status == "success";
        public bool HasFailed() => Status == "fail";
        public bool HasError() => Status == "error";
        /// <summary>
        /// Only true when Message matches this exact text.
        /// </summary>
        public bool HasFailedValidation() => HasFailed() && Message == "Validation Failed";
    }
}
