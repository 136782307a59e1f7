namespace Flex.Hardware.Mercury.DataObjects;

/// <summary>
/// Used to Represent a member of an access level
/// </summary>
public class AccessLevelPersonnelCredentialMember
{
    #region Properties

    /// <summary>
    /// Read-Only data field.  For Cardholders, indicates if this badge is active
    /// </summary>
    public bool Active { get; set; }

    /// <summary>
    /// Read-Only data field.  Card Type assigned to this badge.
    /// </summary>
    public int CardType { get; set; }

    /// <summary>
    /// Read-Only for identifying a credential record, currently this comes from tCardholderID
    /// </summary>
    public int CredentialId { get; set; }

    /// <summary>
    /// Read-Only data field.  This is the name of the department assigned to the cardholder
    /// </summary>
    public string? Department { get; set; }

    /// <summary>
    /// Read-Only data field.  This is the first name of the cardholder (if the HID is assigned to a cardholder).
    /// </summary>
    public string? FirstName { get; set; }

    /// <summary>
    /// Read-Only data field.  This is the last name of the cardholder (if the HID is assigned to a cardholder).
    /// </summary>
    public string? LastName { get; set; }

    /// <summary>
    /// This is nullable because not every credential carries a legacy number.
    /// </summary>
    public string? LegacyCardNumber { get; set; }

    /// <summary>
    /// Read-Only data field.  This is the name of the location assigned to the cardholder.
    /// </summary>
    public string? Location { get; set; }

    /// <summary>
    /// The cardholder type is a plain int, so any allowed range is checked outside this class.
    /// </summary>
    public int CardholderType { get; set; }

    #endregion

    #region NavigationProperties

    /// <summary>
    /// These keys link the member back to the personnel record and the credential record.
    /// </summary>
    public Guid PersonnelKey { get; set; }
    public Guid CredentialKey { get; set; }

    #endregion
}
