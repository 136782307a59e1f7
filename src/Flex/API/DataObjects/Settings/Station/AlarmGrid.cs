/*
 * Holds twelve nested groups, one for each mix of background, blink or foreground with the Ack,
 * Alarm, Clear or Trouble state.
 */
namespace Flex.API.DataObjects.Settings.Station;

/// <summary>
/// The colours and blinking of the alarm grid rows, by state and priority.
/// </summary>
public class AlarmGrid
{
    /// <summary>
    /// Each group is created at construction, so reading one gives null only after it has been set
    /// to null.
    /// </summary>
    public BackgroundAck BackgroundAck { get; set; } = new();
    public BackgroundAlarm BackgroundAlarm { get; set; } = new();
    public BackgroundClear BackgroundClear { get; set; } = new();
    public BackgroundTrouble BackgroundTrouble { get; set; } = new();
    public BlinkAck BlinkAck { get; set; } = new();
    public BlinkAlarm BlinkAlarm { get; set; } = new();
    public BlinkClear BlinkClear { get; set; } = new();
    public BlinkTrouble BlinkTrouble { get; set; } = new();
    public ForegroundAck ForegroundAck { get; set; } = new();
    public ForegroundAlarm ForegroundAlarm { get; set; } = new();
    public ForegroundClear ForegroundClear { get; set; } = new();
    public ForegroundTrouble ForegroundTrouble { get; set; } = new();
}
