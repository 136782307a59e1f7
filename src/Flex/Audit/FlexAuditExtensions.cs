/*
 * Maps CLR types to audit property type codes and adds tenant details to an IFlexAudit.
 */
using System;
using Newtonsoft.Json;

namespace Flex.Audit;
public static class FlexAuditExtensions
{

    public static AuditPropertyTypeCode ToFlexAuditPropertyTypeCode(this Type self)
    {
        // Nullable value types are unwrapped first, so int? maps like int to Integer.
        var underlyingType = Nullable.GetUnderlyingType(self);
        var possibleNullableType = underlyingType ?? self;
        
        switch (Type.GetTypeCode(possibleNullableType))
        {
            case TypeCode.String:
                return AuditPropertyTypeCode.String;
            case TypeCode.Int16:
            case TypeCode.Int32:
            case TypeCode.Int64:
                return AuditPropertyTypeCode.Integer;
            case TypeCode.UInt16:
            case TypeCode.UInt32:
            case TypeCode.UInt64:
                return AuditPropertyTypeCode.Integer;
            case TypeCode.DateTime:
                return AuditPropertyTypeCode.DateTime;
            // Guid has no TypeCode of its own and reports Object, so it is matched by its type.
            case TypeCode.Object when possibleNullableType == typeof(Guid):
                return AuditPropertyTypeCode.Guid;
            // Types not listed here, such as bool, decimal and Byte, become Unknown.
            default:
                return AuditPropertyTypeCode.Unknown;
        }
    }
    
    public static void AddTenant(this IFlexAudit self, int? tenantId)
    {
        // A null tenant adds nothing.
        if (tenantId.HasValue)
        {
            self.AddTenant(tenantId.Value);
        }
    }
    
    public static void AddTenant(this IFlexAudit self, int tenantId)
    {
        // With FlexAudit, repeated calls for the same tenant leave one detail, because
        // AddAuditDetail drops exact repeats.
        self.AddAuditDetail("Tenant", tenantId, AuditPropertyTypeCode.Integer);
    }

}
