namespace Flex.Common;

/// <summary>
/// What one part of a photo's file name is made of, as the photo naming settings send it.
/// </summary>
public enum PhotoNameOption
{
    None,
    Date,
    EmployeeID,
    FirstName,
    LastName,
    Other,
    TenantId,
    Time,
    UserID,
    SSN
}
