/*
 * Flags marking audited areas, serialized by name; each area is one bit, so Personnel|Hardware is
 * 2+4 = 6.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Flex.Client.DataObjects.AuditHistory
{
   [JsonConverter(typeof(StringEnumConverter))]
   [Flags]
   public enum AuditArea
   {
      None = 0,
      Credential = 1,
      Personnel = 1 << 1,
      Hardware = 1 << 2,
      InfoReadyReport = 1 << 3,
      Operator = 1 << 4,
      Settings = 1 << 5,
      Tenants = 1 << 6,
      AccessLevels = 1 << 7
   }
}
