using System;

namespace Flex.Audit.Abstraction;

/// <summary>
/// What one audited action declares about itself (FlexAuditAttribute); FlexAuditInvoker applies it.
/// </summary>
public interface IFlexAuditSettings
{
    AuditAction AuditAction { get; }
    AuditArea AuditArea { get; }
    bool ForceHttpGetMinimalAudit { get; }
    bool SaveAuditFieldsOnDeletes { get; }
    AuditDetailDescription[]? RestrictedAuditDetails { get; }
    Type[] TypeMaps { get; }
}
