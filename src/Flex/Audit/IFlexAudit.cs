/*
 * Declares the audit record one scope builds: FlexAuditInvoker sets its area, action and flags
 * from an action's settings, adds request and response details through AddAuditDetail, then passes
 * on Finished and SaveChangesAsync.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Flex.Audit;

/// <summary>
/// One audit record being built for the current scope (see FlexAudit).
/// </summary>
public interface IFlexAudit
{
    ICollection<Type> IgnoredEntities { get; }
    /// <summary>
    /// FlexAuditInvoker.Apply adds one new instance here for each IAuditTypePair type that an
    /// action's settings name.
    /// </summary>
    ICollection<IAuditTypePair> TypeMaps { get; }
    bool SaveAuditFieldOnDeletes { get; set; }
    Guid AuditId { get; }
    bool Aborted { get; }
    AuditArea Area { get; set; }
    AuditAction Action { get; set; }
    int? AdminLevel { get; set; }
    string? CorrelationId { get; set; }
    Guid? OperatorId { get; set; }
    string? OperatorName { get; set; }
    /// <summary>
    /// FlexAuditInvoker reads this back: when it is set, a GET request records only the connection,
    /// method, path and status code.
    /// </summary>
    bool ForceHttpGetMinimalAudit { get; set; }
    Guid? ParentAuditId { get; set; }
    (string TableName, string FieldName)[] DatabaseSystemOperation { get; }

    void Abort();
    IFlexAudit CreateChild();
    Task NotifyAsync();
    Task SaveChangesAsync();
    void Finished();
    /// <summary>
    /// FlexAuditInvoker stores each detail under its AuditDetailDescription name and does not use
    /// the returned value.
    /// </summary>
    T AddAuditDetail<T>(string name, T value, AuditPropertyTypeCode typeCode);

    void AddAuditField<T>(string tableName, string fieldName, T oldValue, T newValue
        , Guid? uniqueKey
        , AuditFieldOperation operation
        , AuditPropertyTypeCode typeCode = AuditPropertyTypeCode.String
        , bool? isSystemInitiated = default);

    void AddDatabaseSystemOperation(string tableName, string fieldName, string explanation = null);
    void AddActionDescription(string action);
    void AddInvalidAction(string action);
    void AddHardwareItem(string type, Guid uniqueKey);
    void AddKeyItem(AuditKey key, Guid uniqueKey);
    void AddKeyItem(AuditKey key, Guid? uniqueKey, string description);
    void AddTenant(int? tenantId);
    Task AuditAsync(object source, Flex.Common.Stores.IStoreResult result, int userId, Guid uniqueKey, System.Reflection.MethodBase method);
}
