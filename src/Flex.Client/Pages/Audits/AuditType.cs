namespace Flex.Client.Pages.Audits;

/// <summary>
/// What the audit pages show the history of; its name is the route's audit type.
/// </summary>
public enum AuditType
{
    Cardholder,
    Credential,
    Hardware
}
