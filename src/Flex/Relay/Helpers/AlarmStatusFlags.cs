/*
 * Reads a 16-bit alarm status word through bit-field accessors. It reduces the alarm, acknowledge
 * and return-to-normal bits, plus a priority check, to one AlarmStatus value.
 */
using System.Runtime.InteropServices;
using Flex.Common;
using Flex.Relay.DataObjects.Enumerations;

namespace Flex.Relay.Helpers;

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

    public bool IsInAlarm()
    {
        return Alarm;
    }
    public bool IsAlarm()
    {
        return Alarm && !Acknowledge && !ReturnToNormal;
    }

    public bool IsTrouble()
    {
        return Alarm && !Acknowledge && ReturnToNormal;
    }

    public bool IsAcknowledged()
    {
        return Acknowledge;
    }

    public bool IsAcknowledgedAlarm()
    {
        return Alarm && Acknowledge && !ReturnToNormal;
    }

    public bool IsClear()
    {
        return Alarm && Acknowledge && ReturnToNormal;
    }

    /// <summary>
    /// Unlike Status, which returns Normal whenever the alarm bit is clear, this also requires both
    /// other bits to be clear.
    /// </summary>
    public bool IsNormal()
    {
        return !Alarm && !Acknowledge && !ReturnToNormal;
    }

    /// <summary>
    /// Order matters: a clear alarm bit gives Normal before priority is read, and a priority above
    /// 15 gives Unknown before the other bit tests. For example, alarm and acknowledge set,
    /// return-to-normal clear and priority 3 give Acknowledge.
    /// </summary>
    public AlarmStatus Status
    {
        get
        {
            if(!IsInAlarm())
                return AlarmStatus.Normal;
            if (Priority > 15) return AlarmStatus.Unknown;
            if(IsClear()) return AlarmStatus.Clear;
            if (IsTrouble()) return AlarmStatus.Trouble;
            if (IsAcknowledgedAlarm()) return AlarmStatus.Acknowledge;
            return AlarmStatus.Alarm;
        }
    }
}
