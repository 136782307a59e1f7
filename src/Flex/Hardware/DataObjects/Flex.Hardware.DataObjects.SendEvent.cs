/*
 * Carries the input of an event to send, which the Validation.SendEvent validator checks.
 */
using System;

namespace Flex.Hardware.DataObjects
{
    public class SendEvent
    {
        public Guid? CardholderKey { get; set; }
        /// <summary>
        /// Defaults to -1 rather than null, so an unset camera id reads -1 unless a caller assigns
        /// null.
        /// </summary>
        public int? CameraId { get; set; } = -1;
        public Guid? CredentialKey { get; set; }
        public int EventDescriptionId { get; set; }
        public string HardwareAddress { get; set; }
        public string HardwareDescription { get; set; }
        public Guid? HardwareUniqueKey { get; set; }
        public DateTime? Transaction { get; set; }
        public string TransactionData { get; set; }
    }
}
