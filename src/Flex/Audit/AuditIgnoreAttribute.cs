/*
 * Marks a DTO property whose mapped entity changes are left out of audit records.
 */
using System;

namespace Flex.Audit;

[AttributeUsage(AttributeTargets.Property)]
public class AuditIgnoreAttribute : Attribute
{
}
