namespace Flex.Audit;

/// <summary>
/// Names the detail under which AddKeyItem records a key; the name is what is stored.
/// </summary>
public enum AuditKey
{
    AccessLevel,
    ApiKeyID,
    Credential,
    CredentialUniqueKey,
    HardwareKey,
    Key,
    KeycardKey,
    PersonnelUniqueKey,
    Unique,
    UniqueKey,
    UNIQUEKEY
}
