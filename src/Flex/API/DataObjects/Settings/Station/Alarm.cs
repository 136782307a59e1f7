namespace Flex.API.DataObjects.Settings.Station;

/// <summary>
/// How the station shows and sounds alarms.
/// </summary>
public class Alarm
{
    public AlarmAttribute AlarmAttribute { get; set; } = new();

    public AlarmLoop AlarmLoop { get; set; } = new();

    public AlarmSound AlarmSound { get; set; } = new();
}
