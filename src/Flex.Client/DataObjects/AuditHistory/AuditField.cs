/*
 * A serializable record of one audited field change: table and field, the operation, original and
 * new values as strings, the type code, the change source and whether the system made it.
 */
namespace Flex.Client.DataObjects.AuditHistory;

[Serializable]
public class AuditField
{
    public virtual int ChangeSource { get; set; }
    public virtual string FieldName { get; set; } = null!;
    public virtual AuditFieldOperation Operation { get; set; }
    public virtual string OriginalValue { get; set; } = null!;
    public virtual AuditPropertyTypeCode PropertyType { get; set; }
    public virtual bool SystemOperation { get; set; }
    public virtual string TableName { get; set; } = null!;
    public virtual Guid UniqueKey { get; set; }
    public virtual string Value { get; set; } = null!;
}
