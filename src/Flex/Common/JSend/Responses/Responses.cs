/*
 * Defines the three JSend body shapes that Newtonsoft.Json serializes, each with a fixed status
 * string. The JsonProperty Order values put "status" first in every body.
 */
using Newtonsoft.Json;

namespace Flex.Common.JSend.Responses
{
    /// <summary>
    /// A JSend body: "success" with data, "fail" with data describing what the caller got wrong,
    /// or "error" with a message for a fault on the server.
    /// </summary>
    public interface IJSendResponse
    {
        string Status { get; }
    }

    public class SuccessResponse<T> : IJSendResponse
    {
        public SuccessResponse(T data) => Data = data;

        [JsonProperty("status", Order = 1)]
        public string Status => "success";

        /// <summary>
        /// Include keeps "data": null in the output, so a success without a payload still has the
        /// key.
        /// </summary>
        [JsonProperty("data", Order = 2, NullValueHandling = NullValueHandling.Include)]
        public T Data { get; }
    }

    public class FailResponse<T> : IJSendResponse
    {
        public FailResponse(T data) => Data = data;

        [JsonProperty("status", Order = 1)]
        public string Status => "fail";

        [JsonProperty("data", Order = 2, NullValueHandling = NullValueHandling.Include)]
        public T Data { get; }
    }

    public class ErrorResponse<T> : IJSendResponse
    {
        public ErrorResponse(string message, int? code = null, T data = default)
        {
            Message = message;
            Code = code;
            Data = data;
        }

        [JsonProperty("status", Order = 1)]
        public string Status => "error";

        [JsonProperty("message", Order = 2)]
        public string Message { get; }

        /// <summary>
        /// Code and data are dropped when null, so an error built from a message alone serializes
        /// as status and message only.
        /// </summary>
        [JsonProperty("code", Order = 3, NullValueHandling = NullValueHandling.Ignore)]
        public int? Code { get; }

        [JsonProperty("data", Order = 4, NullValueHandling = NullValueHandling.Ignore)]
        public T Data { get; }
    }
}
