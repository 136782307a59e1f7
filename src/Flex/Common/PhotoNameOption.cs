namespace Flex.Common;

/// <summary>
/// A part of a photo's file name; a naming configuration holds up to three, one byte each.
/// </summary>
public enum PhotoNameOption : byte
{
    None = 0,
    FirstName,
    LastName,
    EmployeeID,
    SSN,
    UserID,
    TenantId,
    Other,
    Date,
    Time
}
