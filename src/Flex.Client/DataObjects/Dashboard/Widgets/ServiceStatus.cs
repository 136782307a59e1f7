/*
 * Service run states coded 1 to 7, so zero matches no named state.
 */
namespace Flex.Client.DataObjects.Dashboard.Widgets;

public enum ServiceStatus
{
    Stopped = 1,
    StartPending = 2,
    StopPending = 3,
    Running = 4,
    ContinuePending = 5,
    PausePending = 6,
    Paused = 7,
}
