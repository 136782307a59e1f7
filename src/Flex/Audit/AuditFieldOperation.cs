namespace Flex.Audit;

/// <summary>
/// Stored in FlexV2.AuditFields.Operation; the same values as the client's
/// AuditHistory.AuditFieldOperation that reads them back.
/// </summary>
public enum AuditFieldOperation
{
    Modify = 0,
    Add = 1,
    Delete = 2,
    Edit = Modify,
}
