/*
 * Maps one credential record from JSON, reading the Created_at and Updated_at names into Created
 * and Updated.
 */
using Newtonsoft.Json;

namespace Flex.Client.DataObjects.Integrations.Acre;

public class CredentialFetch
{
    public string? Uuid { get; set; }

    public decimal Credential { get; set; }

    [JsonProperty("Created_at")]
    public string? Created { get; set; }

    [JsonProperty("Updated_at")]
    public string? Updated { get; set; }

    public bool Confirmed { get; set; }

    /// <summary>
    /// Skipped by Json.NET, so these three are never read from or written to JSON.
    /// </summary>
    [JsonIgnore]
    public string? EndUser { get; set; }

    [JsonIgnore]
    public string? OemCode { get; set; }

    [JsonIgnore]
    public object? OemSpecific { get; set; }
}
