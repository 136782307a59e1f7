/*
 * Holds tunnel credentials for JSON and builds a host name and https URL from the alias and domain
 * name, which are never serialized.
 */
using System.Linq;
using Newtonsoft.Json;

namespace Flex.Common.License
{
    /// <summary>
    /// Only the four credential fields are serialized, each left out when null or empty through
    /// Newtonsoft.Json's ShouldSerialize convention.
    /// </summary>
    public class FlexTunnel
    {
        [JsonIgnore]
        public virtual string Alias { get; set; }

        [JsonIgnore]
        public virtual string DomainName { get; set; }

        [JsonProperty("AccountTag")]
        public virtual string AccountTag { get; set; }

        [JsonProperty("TunnelSecret")]
        public virtual string TunnelSecret { get; set; }

        [JsonProperty("TunnelID")]
        public virtual string TunnelId { get; set; }

        [JsonProperty("TunnelName")]
        public virtual string TunnelName { get; set; }

        [JsonIgnore]
        public string TunnelHost
        {
            get
            {
                // Null or empty parts are dropped before joining, so "app" with "host.test" gives
                // "app.host.test", only "host.test" gives "host.test", and neither gives an empty
                // string.
                var host = string.Join(".", new[] { Alias, DomainName }.Where(part => !string.IsNullOrEmpty(part)));
                return host;
            }
        }

        [JsonIgnore]
        public string TunnelUrl
        {
            get
            {
                var host = TunnelHost;
                var url = !string.IsNullOrEmpty(host) ? $"https://{host}" : null;
                return url;
            }
        }

        public bool ShouldSerializeAccountTag()
        {
            return !string.IsNullOrEmpty(AccountTag);
        }

        public bool ShouldSerializeTunnelSecret()
        {
            return !string.IsNullOrEmpty(TunnelSecret);
        }

        /// <summary>
        /// Newtonsoft.Json pairs this method with the C# property name TunnelId, not with its JSON
        /// name TunnelID, so renaming the property needs a matching rename here.
        /// </summary>
        public bool ShouldSerializeTunnelId()
        {
            return !string.IsNullOrEmpty(TunnelId);
        }
        
        public bool ShouldSerializeTunnelName()
        {
            return !string.IsNullOrEmpty(TunnelName);
        }
    }
}
