using System;

namespace Flex.API.DataObjects;

/// <summary>
/// A collection of properties that represent a hardware entity.
/// </summary>
public class HasAccessTo
{
    /// <summary>
    /// The personnel key.
    /// </summary>
    public Guid? PersonnelKey { get; set; }

    /// <summary>
    /// The access level identifier.
    /// </summary>
    public int AccessLevelId { get; set; }

    /// <summary>
    /// The address of the access level.
    /// </summary>
    public string Address { get; set; }

    /// <summary>
    /// The address of the access level.
    /// </summary>
    public string AccessLevelAddress { get; set; }

    /// <summary>
    /// The description of the access level.
    /// </summary>
    public string AccessLevelDescription { get; set; }

    /// <summary>
    /// The cardholder.
    /// </summary>
    public string Cardholder { get; set; }

    /// <summary>
    /// Controller Access Level
    /// </summary>
    public int ControllerAccessLevel { get; set; }

    /// <summary>
    /// The credential key.
    /// </summary>
    public Guid? CredentialKey { get; set; }

    /// <summary>
    /// Description
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Flag used to identify if a entity has elevator control capabilities.
    /// </summary>
    public bool Elevator { get; set; }

    /// <summary>
    /// Icon type is used when visually representing the entity.
    /// </summary>
    public int IconType { get; set; }

    /// <summary>
    /// The precision of the access level matrix.
    /// </summary>
    /// <remarks>
    /// <pre>
    /// 0 = Not Precision
    /// 1 = Precision
    /// 2 = Personnel Precision
    /// </pre>
    /// </remarks>
    public int IsPrecision { get; set; }

    /// <summary>
    /// The card number associated with the access level matrix.
    /// </summary>
    public string CardNumber { get; set; }

    /// <summary>
    /// The tenant of the access level.
    /// </summary>
    public int Tenant { get; set; }

    /// <summary>
    /// The time schedule number of the access level.
    /// </summary>
    public int TimeSchedule { get; set; }

    /// <summary>
    /// The time schedule description.
    /// </summary>
    public string TimeScheduleDescription { get; set; }

    /// <summary>
    /// The driver number.
    /// </summary>
    public int Driver { get; set; }

    /// <summary>
    /// The door key.
    /// </summary>
    public Guid? DoorKey { get; set; }

    /// <summary>
    /// The controller key.
    /// </summary>
    public Guid? ControllerKey { get; set; }
}
