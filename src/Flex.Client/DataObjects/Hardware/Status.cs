/*
 * Holds a status record with its type and keys. Every other JSON property goes into a private
 * extension dictionary, which the string indexer exposes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Flex.Client.DataObjects.Hardware;

[JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy), NamingStrategyParameters = new object?[] { true, true, true })]
public class Status
{
    #region Properties
    public string? Type { get; set; }
    public string? UniqueKey { get; set; }
    public string? ParentKey { get; set; }

    /// <summary>
    /// Different showcases will base the lightbulb on different properties, so it is built in here.
    /// </summary>
    public string? Index
    {
        // With both keys empty this gives null. Otherwise UniqueKey "a" with ParentKey "b" gives
        // "ab", and with no ParentKey just "a".
        get
        {
            if (string.IsNullOrEmpty(UniqueKey) && string.IsNullOrEmpty(ParentKey))
            {
                return null;
            }

            if (!string.IsNullOrEmpty(ParentKey))
            {
                return UniqueKey + ParentKey;
            }

            return UniqueKey;
        }
    }

    #endregion

    [JsonIgnore]
    public JToken this[string key]
    {
        // Returns null for a key that was not in the JSON, despite the non-nullable return type.
        get
        {
            if (_additionalData.TryGetValue(key, out var token))
            {
                return token;
            }

            return null!;
        }
    }

    [JsonExtensionData]
    private IDictionary<string, JToken> _additionalData = new Dictionary<string, JToken>();
}
