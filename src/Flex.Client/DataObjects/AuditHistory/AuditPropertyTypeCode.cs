/*
 * Codes naming the value type of an audited property, with Unknown as zero.
 */
namespace Flex.Client.DataObjects.AuditHistory
{
   public enum AuditPropertyTypeCode
   {
      Unknown = 0,
      Integer = 1,
      String = 2,
      UnsignedInteger = 3,
      DateTime = 4,
      Guid = 5,
      Json = 6,
      TaskId = 7
   }
}
