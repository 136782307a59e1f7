/*
 * Carries one alarm as settable properties. AlarmMap fills it from either a stored database alarm
 * or a live driver event.
 */
using Flex.Relay.DataObjects.Enumerations;

namespace Flex.Relay.DataObjects;

/// <summary>
/// An alarm as the relay publishes it on flex/{type}/{key}/alarm.
/// </summary>
public class Alarm
{
    public virtual int UniqueId { get; set; }
    /// <summary>
    /// From live events this is bits 10 to 20 of the packed camera id, e.g. 0x0C00 gives 3. An id
    /// of 0 or -1 gives -1.
    /// </summary>
    public virtual int CameraId { get; set; }
    public virtual int Count { get; set; }
    public virtual int EventDescriptionId { get; set; }
    public virtual string HardwareAddress { get; set; }
    public virtual string HardwareDescription { get; set; }
    public virtual Guid? HardwareUniqueKey { get; set; }
    public virtual string HardwareType { get; set; }
    public virtual HardwareState HardwareState { get; set; }
    public virtual AlarmNotification Notification { get; set; }
    public virtual int Priority { get; set; }
    public virtual AlarmStatus Status { get; set; }
    public virtual DateTime Transaction { get; set; }
    public virtual Guid? CardholderKey { get; set; }
}
