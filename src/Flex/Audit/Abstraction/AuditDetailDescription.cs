namespace Flex.Audit.Abstraction;

/// <summary>
/// The details FlexAuditInvoker records for a call; an action lists in RestrictedAuditDetails those
/// it must not record.
/// </summary>
public enum AuditDetailDescription
{
    Connection,
    Method,
    Path,
    Query,
    Arguments,
    StatusCode,
    Response
}
