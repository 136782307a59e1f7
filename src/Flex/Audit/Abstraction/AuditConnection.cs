namespace Flex.Audit.Abstraction;

/// <summary>
/// The way the audited call came in.
/// </summary>
public enum AuditConnection
{
    Mvc
}
