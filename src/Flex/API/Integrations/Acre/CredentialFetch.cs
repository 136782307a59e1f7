/*
 * Shape of a credential record read from JSON with Newtonsoft; the timestamps map from Created_at
 * and Updated_at, and EndUser, OemCode and OemSpecific are never serialized.
 */
using Newtonsoft.Json;

namespace Flex.API.Integrations.Acre;

public class CredentialFetch
{
    public string Uuid { get; set; }

    public decimal Credential { get; set; }

    [JsonProperty("Created_at")] public string Created { get; set; }

    [JsonProperty("Updated_at")] public string Updated { get; set; }
    public bool Confirmed { get; set; }

    [JsonIgnore] public string EndUser { get; set; }

    [JsonIgnore] public string OemCode { get; set; }

    [JsonIgnore] public object OemSpecific { get; set; }
}
