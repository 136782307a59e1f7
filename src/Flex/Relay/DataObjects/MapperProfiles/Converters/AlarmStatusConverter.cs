using AutoMapper;
using Flex.Relay.DataObjects.Enumerations;

namespace Flex.Relay.DataObjects.MapperProfiles.Converters;

/// <summary>
/// The alarm status of the driver's flag word: Normal without the alarm flag, else by the
/// acknowledge and return-to-normal flags.
/// </summary>
public class AlarmStatusConverter : ITypeConverter<Interop.AlarmStatusFlags, AlarmStatus>
{
    public AlarmStatus Convert(Interop.AlarmStatusFlags source, AlarmStatus destination, ResolutionContext context)
    {
        if (source is null || !source.IsInAlarm())
            return AlarmStatus.Normal;
        if (source.IsClear())
            return AlarmStatus.Clear;
        if (source.IsTrouble())
            return AlarmStatus.Trouble;
        if (source.IsAcknowledgedAlarm())
            return AlarmStatus.Acknowledge;
        return AlarmStatus.Alarm;
    }
}
