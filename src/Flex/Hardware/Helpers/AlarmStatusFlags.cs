/*
 * Decodes a 16-bit alarm status word into named fields and reduces them to one AlarmStatus value.
 * Each property reads one bit field of Flags through BitFields.GetDWordBits with its own selector
 * constant, and the Is… methods combine the Alarm, Acknowledge and ReturnToNormal bits.
 */
using Flex.Common;
using Flex.Hardware.DataObjects.Enumerations;
using System.Runtime.InteropServices;

namespace Flex.Hardware.Helpers
{
    /// <summary>
    /// Explicit layout puts Flags at offset 0, so the struct holds just the raw word.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct AlarmStatusFlags
    {
        [FieldOffset(0)] public ushort Flags;

        public ushort DoorMode => (ushort)BitFields.GetDWordBits(Flags, 4);
        public ushort States => (ushort)BitFields.GetDWordBits(Flags, 1027);
        public ushort Priority => (ushort)BitFields.GetDWordBits(Flags, 1796);
        public ushort LocalAlarm => (ushort)BitFields.GetDWordBits(Flags, 2818);
        public bool Acknowledge => BitFields.GetDWordBits(Flags, 3329) == 1;
        public bool ReturnToNormal => BitFields.GetDWordBits(Flags, 3585) == 1;
        public bool Alarm => BitFields.GetDWordBits(Flags, 3841) == 1;

        public bool IsInAlarm() => Alarm;
        public bool IsAlarm() => Alarm && (!Acknowledge && !ReturnToNormal);
        public bool IsTrouble() => Alarm && (!Acknowledge && ReturnToNormal);
        public bool IsAcknowledged() => Acknowledge;
        public bool IsAcknowledgedAlarm() => Alarm && (Acknowledge && !ReturnToNormal);
        public bool IsClear() => Alarm && (Acknowledge && ReturnToNormal);
        public bool IsNormal() => !Alarm && !Acknowledge && !ReturnToNormal;

        public AlarmStatus Status
        {
            get
            {
                // With the Alarm bit clear, the result is Normal whatever the priority or the
                // other bits.
                if (!IsInAlarm())
                    return AlarmStatus.Normal;

                // Case order matters. With Alarm set, both other bits give PendingClear, only
                // ReturnToNormal gives ReturnToNormal, only Acknowledge gives Acknowledge, and
                // neither falls through to Alarm. Priority is unsigned, so only values above 15
                // reach Unknown; for example, priority 16 gives Unknown even for an unacknowledged
                // alarm.
                switch (Priority)
                {
                    case >= 0 and <= 15 when IsClear():
                        return AlarmStatus.PendingClear;

                    case >= 0 and <= 15 when IsTrouble():
                        return AlarmStatus.ReturnToNormal;

                    case >= 0 and <= 15 when IsAcknowledgedAlarm():
                        return AlarmStatus.Acknowledge;

                    case >= 0 and <= 15:
                        return AlarmStatus.Alarm;
                    default:
                        return AlarmStatus.Unknown;
                }
            }
        }
    }
}
