namespace Flex.API.DataObjects;

/// <summary>
/// A collection of properties() that describe capture history.
/// </summary>
public class TraceHistory
{
    /// <summary>
    /// The person key identifier.
    /// </summary>
    public System.Guid? PersonnelKey { get; set; }

    /// <summary>
    /// The normalized address description.
    /// </summary>
    public string AddressDescription { get; set; }

    /// <summary>
    /// The camera identifier.
    /// </summary>
    public int CameraId { get; set; }

    /// <summary>
    /// Special card flags.
    /// </summary>
    public int CardFlags { get; set; }

    /// <summary>
    /// The local date and time of the capture history event.
    /// </summary>
    public System.DateTime? Event { get; set; }

    /// <summary>
    /// The event description identifier.
    /// </summary>
    public int EventDescriptionId { get; set; }

    /// <summary>
    /// The person first name.
    /// </summary>
    public string FirstName { get; set; }

    /// <summary>
    /// A normalized description of the hardware.
    /// </summary>
    public string HardwareDescription { get; set; }

    /// <summary>
    /// The person last name.
    /// </summary>
    public string LastName { get; set; }

    /// <summary>
    /// The credential number associated with transaction.
    /// </summary>
    public string CardNumber { get; set; }

    /// <summary>
    /// The credential facility code associated with the transaction.
    /// </summary>
    public string FacilityCode { get; set; }

    /// <summary>
    /// The person employee identifier.
    /// </summary>
    public virtual string EmployeeId { get; set; }

    /// <summary>
    /// The person employee number.
    /// </summary>
    public virtual int? EmployeeNumber { get; set; }

    /// <summary>
    /// The local date and time of the capture history event.
    /// </summary>
    public System.DateTime Panel { get; set; }

    /// <summary>
    /// The source system number.
    /// </summary>
    public int SourceSystem { get; set; }

    /// <summary>
    /// The person primary tenant.
    /// </summary>
    public int Tenant { get; set; }

    /// <summary>
    /// Transaction specific data.
    /// </summary>
    public string TransactionData { get; set; }

    /// <summary>
    /// A normalized description of the transaction.
    /// </summary>
    public string TransactionDescription { get; set; }

    /// <summary>
    /// The transaction identifier.
    /// </summary>
    public int TransactionId { get; set; }

    /// <summary>
    /// The credential unique identifier.
    /// </summary>
    public System.Guid? CredentialKey { get; set; }

    /// <summary>
    /// The point type identifier.
    /// </summary>
    public int PointType { get; set; }

    /// <summary>
    /// The point driver number.
    /// </summary>
    public int Driver { get; set; }

    /// <summary>
    /// The controller unique identifier.
    /// </summary>
    public System.Guid? ControllerKey { get; set; }

    /// <summary>
    /// The subcontroller unique identifier of the hardware associated with the event or null if the event was not associated with sub controller hardware.
    /// </summary>
    public System.Guid? SubControllerKey { get; set; }

    /// <summary>
    /// The normalized address of the hardware that caused the event. For 3200 rule events, this is the driver.controller.point for the rule.
    /// </summary>
    public string HardwareAddress { get; set; }

    /// <summary>
    /// The unique identifier of the hardware that caused the event. If unresolved, Guid.Empty is returned. For 3200 rule events, this is the point unique identifier.
    /// </summary>
    public System.Guid HardwareUniqueKey { get; set; }
}
