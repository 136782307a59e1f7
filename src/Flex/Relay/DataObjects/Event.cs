/*
 * Carries one event as settable, virtual properties: who (cardholder key, card and name fields),
 * where (hardware and camera fields) and when (two timestamps). Every value-type property is
 * nullable, so an unset value reads as null rather than 0 or false.
 */
namespace Flex.Relay.DataObjects;

/// <summary>
/// An event as the relay publishes it on flex/{type}/{key}/event.
/// </summary>
public class Event
{
    public virtual int? UniqueId { get; set; }
    public virtual DateTime? Transaction { get; set; }
    public virtual DateTime? Panel { get; set; }
    public virtual Guid? CardholderKey { get; set; }
    public virtual string TransactionData { get; set; }
    public virtual int? CameraId { get; set; }
    public virtual int? FacilityCode { get; set; }
    public virtual decimal? CardNumber { get; set; }
    public virtual string GSACredential { get; set; }
    public virtual string LastName { get; set; }
    public virtual string FirstName { get; set; }
    public virtual int? EventDescriptionId { get; set; }
    /// <summary>
    /// Null means not given, which is distinct from false.
    /// </summary>
    public virtual bool? Display { get; set; }
    public virtual string HardwareAddress { get; set; }
    public virtual string HardwareDescription { get; set; }
    public virtual Guid? HardwareUniqueKey { get; set; }
    public virtual string HardwareType { get; set; }
}
