/*
 * Names an entity type and its audit DTO type through its two type parameters.
 */
using System;

namespace Flex.Audit;

public class AuditTypePair<TSource,TDestination>: IAuditTypePair
{
    public Type Source => typeof(TSource);

    public Type Destination => typeof(TDestination);
}
