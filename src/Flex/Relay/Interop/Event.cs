/*
 * Data shape for a relay interop event that Newtonsoft.Json can populate: header, cardholder,
 * card, hardware and alarm fields. The nested objects are created by the property initializers, so
 * they exist unless the JSON explicitly sets them to null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Reflection.Metadata.Ecma335;

namespace Flex.Relay.Interop
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public class Event
    {
        /// <summary>
        /// Header has no initializer, so it stays null when the incoming data omits it, unlike
        /// CardFlags, SecurityLevel and AlarmDisplay.
        /// </summary>
        public Header Header { get; set; }
        public string Last { get; set; }
        public string First { get; set; }
        public string TransData { get; set; }
        public string LargeCard { get; set; }

        public string HardwareAddress { get; set; }
        public string HardwareDescription { get; set; }
        public int Notification { get; set; }

        public uint AlarmNotifyType { get; set; }

        public int EventIndex { get; set; }
        public string Card { get; set; }
        public int UserId { get; set; }
        public int CameraId { get; set; }
        public int FacilityCode { get; set; }
        public int EventType { get; set; }
        public int ElevatorID { get; set; }
        public int TenantId { get; set; }
        public int ForeignAddress { get; set; }
        public int AlarmId { get; set; }
        public string HardwareKey { get; set; }
        public string HardwareUniqueKey { get; set; }
        public string HardwareType { get; set; }

        public CardFlags CardFlags { get; set; } = new CardFlags();
        public Guid? CardholderKey { get; set; }

        public TransactionsSecurityLevel SecurityLevel { get; set; } = new TransactionsSecurityLevel();
        public AlarmDisplay AlarmDisplay { get; set; } = new AlarmDisplay();
    }
}
