using Flex.Common.SignalR;

namespace Flex.SignalR;

/// <summary>
/// What the server pushes to the connected clients of the system hub.
/// </summary>
public interface ISystemHub
{
    Task OnMetrics(object metrics);

    Task OnAudit(object audit);

    Task OnAlarm(object alarm);

    Task OnEvent(object data);

    Task OnStatus(object statuses);
}

/// <summary>
/// The hub the clients keep open to receive the server's pushes.
/// </summary>
public class SystemHub : BaseHub<ISystemHub>
{
}
