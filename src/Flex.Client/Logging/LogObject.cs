/*
 * Shape of the JSON sent to the browser console; the attributes fix the lowercase property keys
 * whatever the serializer's naming policy.
 */
using System;
using Microsoft.Extensions.Logging;
using System.Text.Json.Serialization;

namespace Flex.Client.Logging
{
    internal class LogObject
    {
        [JsonPropertyName("category")] public string Category { get; set; }
        [JsonPropertyName("logLevel")] public LogLevel LogLevel { get; set; }
        [JsonPropertyName("type")] public LogObjectType Type { get; set; }
        [JsonPropertyName("payload")] public object Payload { get; set; }
        [JsonPropertyName("exception")] public string Exception { get; set; }
    }

}
