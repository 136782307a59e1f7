namespace Flex.Audit.Abstraction;

/// <summary>
/// The "Audit" configuration section.
/// </summary>
public class FlexAuditLogSettings
{
    public AuditLogLevel LogLevel { get; set; }
}
