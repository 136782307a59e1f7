using System.Text;
using Flex.Client.DataObjects.Responses;
using Flurl;
using Newtonsoft.Json;

namespace System.Net.Http
{
    /// <summary>
    /// Calls to the API that answer in JSend. Bodies go as JSON with the application's default
    /// settings; a reply that is not JSend (a sign-in redirect, a proxy error) comes back as an
    /// "error" response carrying the HTTP status.
    /// </summary>
    public static class HttpClientJSendExtensions
    {
        public static Task<JSendResponse> GetJsendAsync(this HttpClient client, string url) =>
            client.SendJSendAsync<JSendResponse>(HttpMethod.Get, url);

        /// <summary>One page of a paged result; without a page size the server's own (10) applies.</summary>
        public static Task<PagedJSendResponse> GetPagedJsendAsync(this HttpClient client, string url, int page, int pageSize = 10) =>
            client.SendJSendAsync<PagedJSendResponse>(HttpMethod.Get,
                url.SetQueryParam("page", page).SetQueryParam("pageSize", pageSize));

        /// <summary>The reply read as T, for callers that want the paging details beside the data.</summary>
        public static Task<T> GetAsync<T>(this HttpClient client, string url) where T : JSendResponse, new() =>
            client.SendJSendAsync<T>(HttpMethod.Get, url);

        public static Task<JSendResponse> PostJSendAsync(this HttpClient client, string url, object body = null) =>
            client.SendJSendAsync<JSendResponse>(HttpMethod.Post, url, body);

        public static Task<JSendResponse> PutJSendAsync(this HttpClient client, string url, object body = null) =>
            client.SendJSendAsync<JSendResponse>(HttpMethod.Put, url, body);

        public static Task<JSendResponse> DeleteJSendAsync(this HttpClient client, string url, object body = null) =>
            client.SendJSendAsync<JSendResponse>(HttpMethod.Delete, url, body);

        private static async Task<T> SendJSendAsync<T>(this HttpClient client, HttpMethod method, string url, object body = null)
            where T : JSendResponse, new()
        {
            using var request = new HttpRequestMessage(method, url);
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            using var response = await client.SendAsync(request);
            var text = await response.Content.ReadAsStringAsync();
            try
            {
                var jsend = string.IsNullOrWhiteSpace(text) ? null : JsonConvert.DeserializeObject<T>(text);
                if (jsend?.Status != null) return jsend;
            }
            catch (JsonException)
            {
            }

            return new T
            {
                Status = response.IsSuccessStatusCode ? "success" : "error",
                Code = (int)response.StatusCode,
                Message = response.IsSuccessStatusCode ? null : $"{(int)response.StatusCode} {response.ReasonPhrase}"
            };
        }
    }
}
