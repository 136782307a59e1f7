/*
 * Declares lookups of a type's DTO type and a property's DTO field.
 */
using System;

namespace Flex.Audit;

public interface IAuditMapperHelper
{
    Type? GetDtoTypeFromAutoMapper(Type given);
    AuditDtoField? GetDtoField(Type source, Type destination, string sourcePropertyName);
}
