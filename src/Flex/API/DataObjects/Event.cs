/*
 * Serializable record of one logged event. It holds two timestamps, Panel and Transaction, and its
 * origin: site, controller, subcontroller, point, source numbers and the hardware's address,
 * description and type. It also holds the card and cardholder involved and any camera or elevator
 * tied to it. Card numbers and facility codes are stored as strings, with a separate
 * LargeCardNumber field.
 */
using Flex.Common;
using Flex.EntityFrameworkCore;
using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace Flex.API.DataObjects
{
    [Obfuscation(Exclude = true)]
    [Serializable]
    public class Event
    {
        public virtual int CameraId { get; set; }
        public virtual int CardFlags { get; set; }
        public virtual string CardNumber { get; set; }
        public virtual int Controller { get; set; }
        public virtual bool Display { get; set; }
        public virtual int ElevatorId { get; set; }
        public virtual int EventIndex { get; set; }
        public virtual string FacilityCode { get; set; }
        public virtual string FirstName { get; set; }
        public virtual string HardwareAddress { get; set; }
        public virtual string HardwareDescription { get; set; }
        public virtual HardwareType HardwareType { get; set; }
        public virtual string LastName { get; set; }
        public virtual string LargeCardNumber { get; set; }
        /// <summary>
        /// Panel and Transaction are non-nullable DateTime, so an unset value reads as
        /// DateTime.MinValue.
        /// </summary>
        public virtual DateTime Panel { get; set; }
        public virtual int PointNumber { get; set; }
        public virtual int Site { get; set; }
        public virtual int SourceNumber { get; set; }
        public virtual int SourceSystem { get; set; }
        public virtual int SourceType { get; set; }
        public virtual int SubController { get; set; }
        public virtual DateTime Transaction { get; set; }
        public virtual string TransactionData { get; set; }
        public virtual int UniqueKey { get; set; }
        public virtual int UserId { get; set; }
    }
}
