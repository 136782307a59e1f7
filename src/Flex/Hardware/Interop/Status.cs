/*
 * A status record for one hardware entry, keyed by UniqueKey plus ParentKey, that keeps every JSON
 * member it does not declare in an extension dictionary. It exposes its fields by name for
 * CodexMicroORM's indexed list and merges newer extra data into itself. It also hashes its
 * identity and extra data, so callers can tell whether a merge changed anything. Serialization
 * uses camel case and leaves out SourceSystem and HardwareType.
 */
using CodexMicroORM.Core.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Flex.Hardware.Interop
{
    /// <summary>
    /// The three flags passed to CamelCaseNamingStrategy also camel-case dictionary keys,
    /// explicitly given names and extension data keys.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy), NamingStrategyParameters = new object[] { true, true, true })]
    public class Status : ICEFIndexedListItem
    {
        // Collects every incoming JSON member that has no matching property and writes those
        // members back out on serialization.
        [JsonExtensionData] private IDictionary<string, JToken> _additionalData = new Dictionary<string, JToken>();

        // Lock target for callers that read and change the extension data of a shared instance.
        [JsonIgnore]
        internal object SyncObject { get; } = new object();

        // A null key adds nothing to the text, so an entry without a parent has just its UniqueKey
        // text as Index.
        [JsonIgnore] internal string Index => $"{UniqueKey}{ParentKey}";
        public string Type { get; set; }
        public virtual int SourceSystem { get; set; }
        public virtual string HardwareType { get; set; }
        public Guid? UniqueKey { get; set; }
        public JToken? Address { get; set; }
        public Guid? ParentKey { get; set; }

        // Answers lookups by property name; any name not listed, Address included, throws
        // NotSupportedException.
        public object GetValue(string propName, bool unwrap)
        {
            switch (propName)
            {
                case "Index":
                    return Index;
                case "Type":
                    return Type;
                case "UniqueKey":
                    return UniqueKey;
                case "SourceSystem":
                    return SourceSystem;
                case "HardwareType":
                    return HardwareType;
                case "ParentKey":
                    return ParentKey;
                default:
                    throw new NotSupportedException("Unsupported property name.");
            }
        }
        
        // Replaces the extension data with whatever MergeDifference returns for the current data
        // and the source.
        public void Merge(IDictionary<string, JToken> source)
        {
            _additionalData = _additionalData.MergeDifference(source);
        }

        public IDictionary<string, JToken> AdditionalData()
        {
            return _additionalData;
        }

        // Builds text like "Type=…;UniqueKey=…;ParentKey=;" followed by "key=value;" for each
        // extension entry, then returns the Base64 SHA-256 of its ASCII bytes; Address,
        // SourceSystem and HardwareType do not affect the hash.
        public string GetHash()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append($"Type={Type};");
            builder.Append($"UniqueKey={UniqueKey};");
            builder.Append($"ParentKey={ParentKey};");

            foreach (var additionalData in _additionalData)
            {
                builder.Append($"{additionalData.Key}={additionalData.Value};");
            }

            using (var mySHA256 = SHA256.Create())
                return Convert.ToBase64String(mySHA256.ComputeHash(Encoding.ASCII.GetBytes(builder.ToString())));
        }

        // Newtonsoft calls ShouldSerialize methods by property name, so Address is written only
        // when SourceSystem is non-zero, and SourceSystem and HardwareType are never written.
        public bool ShouldSerializeAddress()
        {
            return SourceSystem != 0;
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
}
