// ReSharper disable CheckNamespace

namespace System.Net;

public static class HttpListenerRequestExtension
{
    public static Dictionary<string, string> GetFormValues(this HttpListenerRequest request)
    {
        var keyValuePairs = new Dictionary<string, string>();

        // An empty dictionary, not null, comes back when there is no request, no body or no
        // Content-Type header.
        if (request == null || !request.HasEntityBody || request.ContentType == null)
        {
            return keyValuePairs;
        }

        Stream body = request.InputStream;
        Text.Encoding encoding = request.ContentEncoding;
        using (IO.StreamReader reader = new(body, encoding))
        {
            // Only the media type before any parameter such as charset is compared, ignoring case.
            // Any other content type leaves the body unread and the dictionary empty.
            if (request.ContentType.Split(';')[0].Trim().ToLower() == "application/x-www-form-urlencoded")
            {
                // Example: "a=1&b=x%20y" splits into ["a","1"] and ["b","x%20y"]. Only pair[0] and
                // pair[1] are used, so anything after a second "=" in a pair is dropped.
                var pairs = reader
                    .ReadToEnd()
                    .Split('&')
                    .Select(
                        t => t.Split('=')
                    );
                foreach (var pair in pairs)
                {
                    // Keys are added undecoded and values decoded; values of a repeated key are joined with ",",
                    // and a pair without "=" makes pair[1] throw.
                    var value = WebUtility.UrlDecode(pair[1]);
                    keyValuePairs[pair[0]] = keyValuePairs.TryGetValue(pair[0], out var existing)
                        ? existing + "," + value
                        : value;
                }
            }

            body.Close();
            reader.Close();
        }

        return keyValuePairs;
    }
}
