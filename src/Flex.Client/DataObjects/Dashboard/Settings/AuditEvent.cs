/*
 * Audit event widget settings; five entries unless DefaultCount changes.
 */
namespace Flex.Client.DataObjects.Dashboard.Settings;

public class AuditEvent
{
	public int DefaultCount { get; set; } = 5;
}
