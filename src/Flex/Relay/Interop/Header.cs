/*
 * Holds the source, timing and flag data carried in an event header, plus AlarmStatusFlags, which
 * maps three booleans to named alarm states. The Flags and Mask properties start as new instances,
 * so they are non-null unless set to null. The state methods read only DRARAVANAlarm, Acknowledge
 * and ReturnToNormal.
 */
using Newtonsoft.Json;
using System;

namespace Flex.Relay.Interop
{
    public class Header
    {
        public int SourceSystem { get; set; }
        public int SSPTrans { get; set; }
        public int SourceType { get; set; }
        public int SourceNumber { get; set; }
        public string Pack { get; set; }
        public DateTime Trans { get; set; }
        public DateTime Panel { get; set; }
        public HeaderFlags Flags { get; set; } = new HeaderFlags();
        public AlarmStatusFlags Mask { get; set; } = new AlarmStatusFlags();
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public class AlarmStatusFlags
    {
        public int DoorMode { get; set; }
        public int States { get; set; }
        public int Priority { get; set; }
        public int LocalAlarm { get; set; }
        public bool Acknowledge { get; set; }
        public bool ReturnToNormal { get; set; }
        public bool DRARAVANAlarm { get; set; }

        /// <summary>
        /// True for all four combinations of Acknowledge and ReturnToNormal, so it covers alarm,
        /// trouble, acknowledged alarm and clear together.
        /// </summary>
        public bool IsInAlarm()
        {
            return this.DRARAVANAlarm;
        }

        public bool IsAlarm()
        {
            // With DRARAVANAlarm set, the four combinations of (Acknowledge, ReturnToNormal) map
            // one to one: (false, false) is alarm here, (false, true) is trouble, (true, false) is
            // acknowledged alarm and (true, true) is clear.
            return this.DRARAVANAlarm && (!this.Acknowledge && !this.ReturnToNormal);
        }

        public bool IsTrouble()
        {
            return this.DRARAVANAlarm && (!this.Acknowledge && this.ReturnToNormal);
        }

        public bool IsAcknowledged()
        {
            // Ignores DRARAVANAlarm, so it can be true when no alarm is set.
            return this.Acknowledge;
        }

        public bool IsAcknowledgedAlarm()
        {
            return this.DRARAVANAlarm && (this.Acknowledge && !this.ReturnToNormal);
        }

        public bool IsClear()
        {
            return this.DRARAVANAlarm && (this.Acknowledge && this.ReturnToNormal);
        }

        public bool IsNormal()
        {
            // Requires all three flags clear; DRARAVANAlarm false with either other flag set matches
            // none of these states.
            return !this.DRARAVANAlarm && !this.Acknowledge && !this.ReturnToNormal;
        }
    }
}
