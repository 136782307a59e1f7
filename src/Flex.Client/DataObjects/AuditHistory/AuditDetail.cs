/*
 * A serializable name/value pair belonging to an audit, ordered by Index and tagged with its
 * property type code.
 */
namespace Flex.Client.DataObjects.AuditHistory;

[Serializable]
public class AuditDetail
{
    public virtual Guid UniqueKey { get; set; }
    public virtual string Name { get; set; } = null!;
    public virtual string Value { get; set; } = null!;
    public virtual int Index { get; set; }
    public virtual AuditPropertyTypeCode PropertyType { get; set; }
}
