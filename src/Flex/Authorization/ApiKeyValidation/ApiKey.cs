/*
 * Decodes a Base64 string into an ApiKey. OOFile reads the decoded bytes, and its signature must
 * match the expected constant and its version must be 2. It then reads the custom section, and
 * that data stream is deserialized as JSON onto the short-keyed properties below. A signature
 * mismatch returns null, and any other version throws NotSupportedException.
 */
using System;
using System.IO;
using Flex.FileSpecification;
using Newtonsoft.Json;

namespace Flex.Authorization.ApiKeyValidation
{
    public class ApiKey
    {
        public static ApiKey Load(string data)
        {
            const string _signature = "FAPIK";
            
            OOFile oofile = new OOFile();

            // Convert.FromBase64String throws FormatException on malformed input before any OOFile
            // parsing starts. Disposing this stream is harmless because the ApiKey is fully built
            // before the block exits.
            using (var stream = new MemoryStream(Convert.FromBase64String(data)))
            {
                oofile.LoadFromStream(stream, true);

                if (oofile.Signature != _signature)
                {
                    return null;
                }

                if (oofile.Version == 2)
                {
                    // The encryption format is assigned before LoadCustomFromStream is called on
                    // the same stream.
                    oofile.EncryptionFormat = EncryptionFormat.AES256_REDACTED;
                    oofile.LoadCustomFromStream(stream);
                    return LoadFromJson(oofile.Data);
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// StreamReader takes ownership of the passed stream and disposes it with the reader. A
        /// JSON null yields a null ApiKey.
        /// </summary>
        private static ApiKey LoadFromJson(Stream stream)
        {
            var serializer = new JsonSerializer();

            using (var sr = new StreamReader(stream))
            using (var jsonTextReader = new JsonTextReader(sr))
            {
                return serializer.Deserialize<ApiKey>(jsonTextReader);
            }
        }

        [JsonProperty("BM")]
        public bool BossMode { get; set; }
        [JsonProperty("O")]
        public string Operator { get; set; }
        [JsonProperty("DU")]
        public string DeviceUdid { get; set; }
        [JsonProperty("DN")]
        public string DeviceName { get; set; }
        [JsonProperty("OU")]
        public string OpenUdid { get; set; }
        [JsonProperty("DT")]
        public string DeviceToken { get; set; }
        /// <summary>
        /// "Kc" differs from the other keys only by case, as "DT" and "Dt" do below. Exact-case
        /// matching keeps each key mapped to its own property.
        /// </summary>
        [JsonProperty("Kc")]
        public string Keychain { get; set; }
        [JsonProperty("DP")]
        public DevicePlatform DevicePlatform { get; set; }
        [JsonProperty("Dt")]
        public DeviceType DeviceType { get; set; }
        [JsonProperty("IP")]        
        public string IpAddress { get; set; }        
        [JsonProperty("LF")]
        public string LicensedFeature { get; set; }
        [JsonProperty("SI")]
        public int SystemId { get; set; }
        [JsonProperty("N")]
        public string Name { get; set; }
        [JsonProperty("D")]
        public string Description { get; set; }
    }
}
