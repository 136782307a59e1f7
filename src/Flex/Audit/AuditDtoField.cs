/*
 * Describes the DTO member an entity property maps to, as used for auditing.
 */
using System;

namespace Flex.Audit;

public class AuditDtoField
{
    public string FieldName { get; set; }
    
    public Type FieldBaseType { get; set; }
    
    public bool DoNotAudit { get; set; }
}
