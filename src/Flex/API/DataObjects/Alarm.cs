/*
 * Serializable data carrier for one alarm record. It holds the identifiers of the camera,
 * controller, subcontroller, site and source system, plus the hardware address, description and
 * type. It also holds a point number, event index, count, priority, notification and status enums,
 * and a transaction timestamp. Every property is a virtual auto-property, so derived types can
 * override any of them.
 */
using Flex.API.Enumerations;
using Flex.Common;
using Flex.EntityFrameworkCore;
using System;
using System.Reflection;


namespace Flex.API.DataObjects
{
    [Serializable, Obfuscation(Exclude = true)]
    public class Alarm
    {
        public virtual int UniqueId { get; set; }
        public virtual int CameraId { get; set; }
        public virtual int Controller { get; set; }
        public virtual int Count { get; set; }
        public virtual int EventIndex { get; set; }
        public virtual string HardwareAddress { get; set; }
        public virtual string HardwareDescription { get; set; }
        public virtual HardwareType HardwareType { get; set; }
        public virtual AlarmNotification Notification { get; set; }
        public virtual int PointNumber { get; set; }
        public virtual int Priority { get; set; }
        public virtual int Site { get; set; }
        public virtual int SourceSystem { get; set; }
        public virtual AlarmStatus Status { get; set; }
        public virtual int SubController { get; set; }
        public virtual DateTime Transaction { get; set; }
    }
}
