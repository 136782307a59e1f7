/*
 * Holds a cardholder's fields as plain nullable properties, with no logic or change tracking, so
 * every field stays null until set. Create returns such an empty instance. Credential's default
 * helpers read TenantId from it to pick tenant overrides.
 */
namespace Flex.Client.DataObjects.CardholderDetails;

/// <summary>
/// A cardholder (personnel record) as the API sends and takes it.
/// </summary>
public class Cardholder
{
    /// <summary>
    /// Create assigns no UniqueKey, so it stays null, unlike Credential.Create, which generates a
    /// fresh Guid.
    /// </summary>
    public Guid? UniqueKey { get; set; }
    /// <summary>
    /// Credential's default helpers read a null TenantId, or a null cardholder, as tenant 0. With
    /// segregation on, a new cardholder therefore gets tenant 0's overrides.
    /// </summary>
    public int? TenantId { get; set; }
    public int? CardholderType { get; set; }
    public string? FirstName { get; set; }
    public string? MiddleName { get; set; }
    public string? LastName { get; set; }
    public string? Title { get; set; }
    public string? Department { get; set; }
    public string? Location { get; set; }
    public string? Site { get; set; }
    /// <summary>
    /// Company is a number and CompanyName is text. Nothing here keeps the two in step.
    /// </summary>
    public int? Company { get; set; }
    public string? CompanyName { get; set; }
    public string? Email { get; set; }
    public string? WorkPhone { get; set; }
    public string? HomePhone { get; set; }
    public string? Address1 { get; set; }
    public string? Address2 { get; set; }
    public string? City { get; set; }
    public string? State { get; set; }
    public string? Zip { get; set; }
    public string? Country { get; set; }
    public string? EmployeeId { get; set; }
    /// <summary>
    /// EmployeeNumber is an int, separate from the string EmployeeId. Neither is derived from the
    /// other.
    /// </summary>
    public int? EmployeeNumber { get; set; }
    public DateTime? HireDate { get; set; }
    public string? DriversLicenseNumber { get; set; }
    public string? ReasonForVisit { get; set; }
    public int? Sponsor { get; set; }
    public string? Token { get; set; }
    public string? Other { get; set; }
    public string? CustomText1 { get; set; }
    public string? CustomText2 { get; set; }
    public string? CustomText3 { get; set; }
    public string? CustomText4 { get; set; }
    public string? CustomText5 { get; set; }
    public string? CustomText6 { get; set; }
    public string? CustomText7 { get; set; }
    public string? CustomText8 { get; set; }
    public string? CustomText9 { get; set; }
    public string? CustomText10 { get; set; }
    public string? CustomText11 { get; set; }
    public string? CustomText12 { get; set; }
    public string? CustomText13 { get; set; }
    public string? CustomText14 { get; set; }
    public string? CustomText15 { get; set; }
    public string? CustomText16 { get; set; }
    public int? CustomNumber1 { get; set; }
    public int? CustomNumber2 { get; set; }
    public int? CustomNumber3 { get; set; }

    /// <summary>A new cardholder with no tenant (the validator takes a tenant only above 0).</summary>
    public static Cardholder Create() => new();
}
