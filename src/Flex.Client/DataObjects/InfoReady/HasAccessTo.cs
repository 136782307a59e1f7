/*
 * Flat record linking a person and credential to a hardware address, with the access level, time
 * schedule, controller, door and tenant values attached. All properties are plain auto-properties,
 * so nothing here raises change notifications or checks values.
 */
using Flex.ChangeTracking;
using Newtonsoft.Json;

namespace Flex.Client.DataObjects.InfoReady;
public class HasAccessTo
{
    #region Properties
    public Guid? PersonnelKey { get; set; }
    public int AccessLevelId { get; set; }
    public string? Address { get; set; }
    public string? AccessLevelAddress { get; set; }
    public string? AccessLevelDescription { get; set; }
    public string? Cardholder { get; set; }
    public int ControllerAccessLevel { get; set; }
    public Guid? CredentialKey { get; set; }
    public string? Description { get; set; }
    public bool Elevator { get; set; }
    public int IconType { get; set; }
    public int IsPrecision { get; set; }
    public string? CardNumber { get; set; }
    public int? Tenant { get; set; }
    public int TimeSchedule { get; set; }
    public string? TimeScheduleDescription { get; set; }
    public int Driver { get; set; }
    public Guid? DoorKey { get; set; }
    public Guid? ControllerKey { get; set; }

    #endregion

}
