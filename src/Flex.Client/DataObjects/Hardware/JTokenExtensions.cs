using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Flex.Client.DataObjects.Hardware;

public static class JTokenExtensions
{
    /// <summary>
    /// The token's value as T; the default when the token is missing, null, or not a T.
    /// </summary>
    public static T WithDefault<T>(this JToken token, T defaultValue = default)
    {
        if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
            return defaultValue;
        try
        {
            return token.ToObject<T>();
        }
        catch (Exception exception) when (exception is JsonException or FormatException or InvalidCastException or ArgumentException)
        {
            return defaultValue;
        }
    }
}
