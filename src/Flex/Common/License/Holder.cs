/*
 * Holds the license holder's details, such as description, keys, kind, credentials and USID. The
 * attributes shape how Flex.Xml and Newtonsoft.Json name and write these values.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Flex.Common.License
{
    public class Holder
    {
        public virtual string Description
        {
            get;
            set;
        }

        public virtual string HaspKey
        {
            get;
            set;
        }

        /// <summary>
        /// Kind is named "Type" in both XML and JSON. The XML map pairs Demo with 0 and Permanent
        /// with 1. In JSON, StringEnumConverter writes the enum name, such as "Demo", instead of
        /// its number.
        /// </summary>
        [Flex.Xml.XmlValueMap("Demo=0,Permanent=1")]
        [Flex.Xml.XmlRename("Type")]
        [JsonProperty("Type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public virtual LicenseKind Kind { get; set; }

        public virtual string Password
        {
            get;
            set;
        }

        [Flex.Xml.XmlRename("SoftKey")]
        public virtual string SoftKey
        {
            get;
            set;
        }

        public virtual string UserName
        {
            get;
            set;
        }

        public virtual string USID
        {
            get;
            set;
        }

        /// <summary>
        /// Reset sets every string to empty rather than null and sets Kind back to Demo.
        /// </summary>
        internal virtual void Reset()
        {
            Description = string.Empty;
            HaspKey = string.Empty;
            Kind = LicenseKind.Demo;
            Password = string.Empty;
            SoftKey = string.Empty;
            UserName = string.Empty;
            USID = string.Empty;
        }
    }
}
