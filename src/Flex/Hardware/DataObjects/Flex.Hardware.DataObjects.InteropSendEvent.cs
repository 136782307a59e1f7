/*
 * Holds an event record's fields as internal settable properties: hardware address, key and
 * description, card number and facility code, cardholder names, time, event index and transaction
 * data. The nullable ones may be left unset.
 */
using System;

namespace Flex.Hardware.DataObjects
{
    internal class InteropSendEvent
    {
        public virtual string Address {get; set;}
        public virtual int? CameraId {get; set;}
        /// <summary>
        /// Unsigned 64-bit, so card numbers up to 2^64 - 1 fit.
        /// </summary>
        public virtual ulong? CardNumber {get; set;}
        public virtual DateTime EventDateTime {get; set;}
        public virtual int EventIndex {get; set;}
        /// <summary>
        /// Unlike the other properties, this one is not virtual, so derived types cannot override
        /// it.
        /// </summary>
        public int? FacilityCode {get; set;}
        public virtual string FirstName {get; set;}
        public virtual string HardwareDescription {get; set;}
        public virtual string LastName {get; set;}
        public virtual int? PackedAddress {get; set;}
        public virtual string TransactionData {get; set;}
        public virtual string HardwareKey {get; set;}
        public virtual int SystemId {get; set;}
        public virtual string LargeCard {get; set;}
        public virtual int? UserId {get; set;}
    }

}
