/*
 * Defines plain JSON data classes and a Status record that serializes in camel case and keeps
 * unknown JSON properties in an extension dictionary. Status also exposes index keys, merging and
 * a content hash. Newtonsoft's ShouldSerialize methods leave SourceSystem, HardwareType and
 * Controller out of the output, though Type and ParentKey still carry their values.
 */
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using CodexMicroORM.Core.Collections;
using Flex.API.Enumerations;
using Flex.Privileges.Enumerators;

namespace Flex.Relay.Interop;

[Obfuscation(Exclude = true)]
public class HeaderFlags
{
    public int Priority { get; set; }
    public int Display { get; set; }
    public int DRARAVANMedia { get; set; }
    public int OrgSite { get; set; }
    public int GMTOffset { get; set; }
    public int Escalate { get; set; }
    public int Daylight { get; set; }
}

[Obfuscation(Exclude = true)]
public class AlarmDisplay
{
    public int Priority { get; set; }
    public int Normal { get; set; }
    public uint AlarmEvent { get; set; }
    public int Log { get; set; }
    public int Display { get; set; }
    public int Group { get; set; }
    public int EventFlag { get; set; }
    public int DRARAVANMedia { get; set; }
    public int StoreState { get; set; }
    public int Statistics { get; set; }
    public int Spare1 { get; set; }
}

[Obfuscation(Exclude = true)]
public class TransactionsSecurityLevel
{
    public SecurityLevel Level { get; set; }
    public DoorType DoorType { get; set; }
}

[Obfuscation(Exclude = true)]
public class CardFlags
{
    public int AlarmCard { get; set; }
    public int Contract { get; set; }
    public int NoDemand { get; set; }
    public int Note { get; set; }
    public int Other { get; set; }
    public int PersonnelType { get; set; }
    public int Photos { get; set; }
    public int Priority { get; set; }
    public int Temp { get; set; }
    public int Visitor { get; set; }
    public int Watched { get; set; }
    public int CardType { get; set; }
}


/// <summary>
/// The three true parameters make the camel-case strategy also rename dictionary keys, override
/// explicitly set names and rename extension data keys.
/// </summary>
[JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy), NamingStrategyParameters = [true, true, true])]
[Obfuscation(Exclude = true)]
public class Status:ICEFIndexedListItem
{
    /// <summary>
    /// Receives every JSON property that has no matching member on read, and writes those
    /// properties back out on output.
    /// </summary>
    [JsonExtensionData] private IDictionary<string, JToken> _additionalData = new Dictionary<string, JToken>();
    /// <summary>
    /// Joins Type, UniqueKey and Controller with no separator: source 2, hardware "Door", key "K1"
    /// and controller "C1" give "2:DoorK1C1".
    /// </summary>
    [JsonIgnore] internal string Index => $"{Type}{UniqueKey}{Controller}";
    [JsonIgnore] internal object SyncObject { get; } = new object();

    public string? Controller { get; set; }
    public string Type => $"{SourceSystem}:{HardwareType}";
    public virtual int SourceSystem { get; set; }
    public virtual string? HardwareType { get; set; }
    public string? UniqueKey { get; set; }
    public JToken? Address { get; set; }

    public string? ParentKey
    {
        get => Controller;
        set => Controller = value;
    }

    /// <summary>
    /// Serves named-property lookups by the indexed list; any name other than the six listed throws
    /// NotSupportedException.
    /// </summary>
    public object GetValue(string propName, bool unwrap)
    {
        return propName switch
        {
            "Index" => Index
            ,"Type" => Type
            ,"UniqueKey" => UniqueKey
            ,"SourceSystem" => SourceSystem
            ,"HardwareType" => HardwareType
            ,"Controller" => Controller
            ,_ => throw new NotSupportedException("Unsupported property name.")
        };
    }

    public void Merge(IDictionary<string, JToken> source)
    {
        this._additionalData = this._additionalData.MergeDifference(source);
    }

    public IDictionary<string, JToken> AdditionalData() => this._additionalData;

    /// <summary>
    /// Builds "Type=…;UniqueKey=…;Controller=…;" followed by each extra entry as key=value; in
    /// dictionary enumeration order, so the same entries in a different order give a different
    /// hash. It returns the SHA-256 digest of the ASCII bytes as Base64.
    /// </summary>
    public string GetHash()
    {
        var sb = new StringBuilder();
        var sep = ";";

        sb.Append($"Type={Type}{sep}");
        sb.Append($"UniqueKey={UniqueKey}{sep}");
        sb.Append($"Controller={Controller}{sep}");
        foreach (var d in this._additionalData)
        {
            sb.Append($"{d.Key}={d.Value}{sep}");
        }

        using var alg = SHA256.Create();
        
        return Convert.ToBase64String(alg.ComputeHash(System.Text.Encoding.ASCII.GetBytes(sb.ToString())));
    }

    /// <summary>
    /// Address is written only when SourceSystem is non-zero, and the three methods below leave
    /// their properties out of every write.
    /// </summary>
    public bool ShouldSerializeAddress()
    {
        return (SourceSystem != 0);
    }

    public bool ShouldSerializeSourceSystem()
    {
        return false;
    }

    public bool ShouldSerializeHardwareType()
    {
        return false;
    }

    public bool ShouldSerializeController()
    {
        return false;
    }
}
