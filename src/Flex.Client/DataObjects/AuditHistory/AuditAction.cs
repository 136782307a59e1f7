/*
 * Audit actions, serialized by name; Add through Retrieve take the single bits 1, 2, 4, 8 and 16.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Flex.Client.DataObjects.AuditHistory
{
   [JsonConverter(typeof(StringEnumConverter))]
   public enum AuditAction
   {
      None = 0,
      Add = 1,
      Edit = 1 << 1,
      Delete = 1 << 2,
      Execute = 1 << 3,
      Retrieve = 1 << 4,
   }
}
