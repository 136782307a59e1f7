using System;

namespace Flex.Audit.Abstraction;

/// <summary>
/// Information saves the request row before the action runs; Debug keeps file contents in the
/// recorded response.
/// </summary>
[Flags]
public enum AuditLogLevel
{
    None = 0,
    Information = 1,
    Debug = 1 << 1
}
