namespace Flex.Client.Services.Abstractions;

/// <summary>
/// Polls the dashboard widgets and publishes their changes on <see cref="Hub"/>; see
/// <see cref="WidgetPollingProvider"/> and <see cref="BackgroundWorkerWidgetProvider"/>.
/// </summary>
public interface IWidgetProvider
{
    IHub Hub { get; }

    Task Init();

    void StartPolling();

    void StartPolling(string? hardwareType, Guid? uniqueKey, Guid? parentKey = null);

    Task StopPolling();
}
