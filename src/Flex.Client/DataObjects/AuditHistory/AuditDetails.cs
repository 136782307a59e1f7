/*
 * Bundles one Audit with its tenant, a time-span text, its details and fields, and its child and
 * task actions as Guid/text pairs.
 */
namespace Flex.Client.DataObjects.AuditHistory;

public class AuditDetails
{
    public Audit Audit { get; set; } = null!;
    public string TenantId { get; set; } = null!;
    public string AuditActionTimeSpan { get; set; } = null!;

    public List<(Guid Key, string Value)> AuditChildActions { get; set; } = null!;
    public List<(Guid Key, string Value)> AuditTaskActions { get; set; } = null!;

    public List<AuditDetail> Details { get; set; } = null!;
    public List<AuditField> Fields { get; set; } = null!;
}
