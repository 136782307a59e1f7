/*
 * Carries one credential's elevator profile as a JSON body, with every setting nullable so a
 * request may leave any field out; the preprocessor checks DefaultFloorKey against stored floor
 * records before an update.
 */
using Flex.Hardware.DataObjects.Enumerations;
using Newtonsoft.Json;

namespace Flex.Hardware.ThyssenKrupp.DataObjects;

public class CredentialProfile
{
    [JsonProperty("service1")]
    public virtual bool? Service1 { get; set; }

    [JsonProperty("service2")]
    public virtual bool? Service2 { get; set; }

    [JsonProperty("service3")]
    public virtual bool? Service3 { get; set; }

    [JsonProperty("capture")]
    public virtual bool? Capture { get; set; }

    [JsonProperty("codeBlue")]
    public virtual bool? CodeBlue { get; set; }

    [JsonProperty("express")]
    public virtual bool? Express { get; set; }

    /// <summary>
    /// A null key skips the floor check in OnUpdateProfileDetail.
    /// </summary>
    [JsonProperty("defaultFloorKey")]
    public virtual Guid? DefaultFloorKey { get; set; }

    [JsonProperty("floorSide")]
    public virtual FloorSide? FloorSide { get; set; }

    [JsonProperty("walkTime")]
    public virtual int? WalkTime { get; set; }

    [JsonProperty("carPreference")]
    public virtual int? CarPreference { get; set; }

    [JsonProperty("subGroup")]
    public virtual int? SubGroup { get; set; }
}
