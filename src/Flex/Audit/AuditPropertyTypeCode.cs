namespace Flex.Audit;

/// <summary>
/// Stored in the PropertyType of audit details and fields; the same values as the client's
/// AuditHistory.AuditPropertyTypeCode that reads them back.
/// </summary>
public enum AuditPropertyTypeCode
{
    Unknown = 0,
    Integer = 1,
    String = 2,
    UnsignedInteger = 3,
    DateTime = 4,
    Guid = 5,
    Json = 6,
    TaskId = 7,
    // The name the UI's audit view gives the details of scheduled tasks.
    ScheduledTask = TaskId,
    Password = 8,
    // A text that informs (the door vendors' audit texts).
    Information = String,
    // The names Mercury's handlers give their audit texts.
    AUDIT_STRUCT_STRING = String,
    ActivityReference = String,
    // The name the Schindler handler gives a removed card's keycard id, an integer.
    KeycardKeypress = Integer
}
