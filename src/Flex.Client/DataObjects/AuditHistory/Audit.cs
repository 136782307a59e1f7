/*
 * A serializable audit record of one action: who did it, when, from where and at what admin level.
 * It also holds Guid links to a parent action and child actions, and counts of its details and
 * fields; all properties are virtual.
 */
namespace Flex.Client.DataObjects.AuditHistory;

[Serializable]
public class Audit
{
    public virtual Guid UniqueKey { get; set; }
    public virtual DateTime? AuditDateTime { set; get; }
    public virtual AuditAction AuditAction { get; set; }
    public virtual string Action { get; set; } = null!;
    public virtual string OperatorName { get; set; } = null!;
    public virtual int? AdminLevel { get; set; }
    public virtual string Source { get; set; } = null!;
    public virtual Guid ParentAction { get; set; }
    public virtual List<Guid> ChildActions { get; set; } = null!;
    public virtual DateTime? DateCreated { get; set; }
    public virtual Guid OperatorId { get; set; }

    public virtual int DetailCount { get; set; }
    public virtual int FieldCount { get; set; }
}
