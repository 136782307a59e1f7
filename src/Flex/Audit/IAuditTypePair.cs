using System;

namespace Flex.Audit;

/// <summary>
/// An entity type and the DTO type whose names its audit fields carry.
/// </summary>
public interface IAuditTypePair
{
    Type Source { get; }
    Type Destination { get; }
}
