/*
 * How an audited field changed: modified, added or deleted, coded 0 to 2.
 */
namespace Flex.Client.DataObjects.AuditHistory
{
   public enum AuditFieldOperation
   {
      Modify = 0,
      Add = 1,
      Delete = 2,
   }
}
