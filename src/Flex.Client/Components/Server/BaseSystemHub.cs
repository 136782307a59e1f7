/*
 * Loads hardware state over HTTP and keeps the status cache current over a SignalR system hub
 * connection. OnInitialized starts the status fetch and the hub connection without waiting for
 * either; OnInitializedAsync then waits for alarms and recent events, which are loaded together.
 * Statuses are keyed by Status.Index, filled first by the HTTP load and then overwritten by
 * OnStatus pushes, so whichever write lands last wins for an index. Pushed statuses are also
 * republished through the injected IHub. The hub connection is disposed along with the component.
 */
using System.Runtime.CompilerServices;
using Flex.Common.PubSub.Services;
using Flex.Common.PubSub.Services.Abstractions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.SignalR.Client;
using Flex.Client.Components.Dashboard.Metrics;
using Flex.Client.DataObjects.Hardware;
using Flex.Client.DataObjects.Responses;
using Flex.Shared.DataObjects.Metrics;
using Flex.Client.Logging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Newtonsoft.Json.Linq;

namespace Flex.Client.Components.Server;

public class BaseSystemHub : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Holds one entry per metrics context name. OnMetricsHandler adds entries here and updates
    /// them in place.
    /// </summary>
    public List<Flex.Client.Components.Dashboard.Metrics.Context> Metrics { get; } = new();
    public List<Alarm> Alarms
    {
        get;
        private set;
    } = new();

    /// <summary>
    /// Fixed capacity of 100. RetrieveEvents replaces the whole buffer rather than filling this
    /// instance.
    /// </summary>
    public CircularBuffer<Event> Events
    {
        get;
        private set;
    } = new CircularBuffer<Event>(100);

    /// <summary>
    /// Written by both the HTTP status load and the SignalR OnStatus handler, whose continuations
    /// need not share a thread.
    /// </summary>
    public ConcurrentDictionary<string, Status> Statuses { get; } = new();

    private HubConnection? _systemHubConnection;

    [Inject]
    private HttpClient HttpClient { get; set; }

    [Inject]
    public IHub Hub { get; set; } = default !;

    [Inject]
    private ILogger<SystemHub> Logger { get; set; }

    [Inject]
    private ILoggerProvider LoggerProvider { get; set; }

    [Inject]
    private NavigationManager NavigationManager { get; set; }

    [Inject]
    IAccessTokenProvider TokenProvider { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }


    /// <summary>
    /// Both calls are async void, so this returns at their first await and their errors are only
    /// logged inside them.
    /// </summary>
    protected override void OnInitialized()
    {
        RetrieveInitialStatus();
        StartSignalRConnection();
    }

    /// <summary>
    /// Alarms and the most recent events are loaded once; the render that follows hands the
    /// events on.
    /// </summary>
    protected override Task OnInitializedAsync() => Task.WhenAll(RetrieveAlarms(), RetrieveEvents());


    /// <summary>
    /// Merges incoming contexts by Name and returns true if any context was added or its Update
    /// reported a change. For example, with one new name and one existing unchanged context, the
    /// new one is added and the result is true. A throwing context is logged under its name, and
    /// the loop goes on to the next one.
    /// </summary>
    private bool OnMetricsHandler(Flex.Shared.DataObjects.Metrics.Context metricsData)
    {
        // Not thread-safe, but we don't want or need to
        var result = false;
        foreach (var context in metricsData.Contexts)
        {
            try
            {
                // This is a linear search by name for each incoming context.
                var existing = Metrics.FirstOrDefault(p => p.Name == context.Name);
                if (existing == null)
                {
                    existing = new Flex.Client.Components.Dashboard.Metrics.Context { Name = context.Name };
                    Metrics.Add(existing);
                    result = true;
                }
                if (existing.Update(context))
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, context.Name);
            }
        }
        return result;
    }

    /// <summary>
    /// Only the first page of up to 200 alarms is read. On a failed response, Alarms keeps its
    /// previous list, which starts empty. Exceptions propagate into OnInitializedAsync through
    /// Task.WhenAll.
    /// </summary>
    private async Task RetrieveAlarms()
    {
        var paged = await HttpClient.GetPagedJsendAsync("/api/v2/hardware/alarms", 1, 200);
        if (paged.IsSuccess())
        {
            var alarms = paged.Deserialize<Alarm[]>();
            Alarms = new List<Alarm>(alarms);
        }
    }

    private async Task RetrieveEvents()
    {
        var paged = await HttpClient.GetPagedJsendAsync("api/v2/hardware/event/mostrecent", 1, 100);
        if (paged.IsSuccess())
        {
            var events = paged.Deserialize<Event[]>();
            // Events with Display false are dropped first, so the buffer may start with fewer than
            // 100 entries.
            Events =
                new CircularBuffer<Event>(100, events.Where(p => p.Display).ToArray()); // Initialize with most recent 100
        }
    }

    /// <summary>
    /// Fire-and-forget load of the current statuses. Any failure is caught and logged, so Statuses
    /// just stays as it was.
    /// </summary>
    private async void RetrieveInitialStatus()
    {
        try
        {
            var response = await HttpClient.GetJsendAsync("/api/v2/hardware/status");
            if (response.IsSuccess())
            {
                var statuses = response.Deserialize<Status[]>();
                foreach (var status in statuses)
                {
                    var index = status.Index;
                    // Entries without an Index are skipped, because they cannot serve as a
                    // dictionary key.
                    if (!string.IsNullOrEmpty(index))
                    {
                        Statuses[index] = status;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Unable to retrieve initial status");
        }
    }

    private async void StartSignalRConnection()
    {
        _systemHubConnection = new HubConnectionBuilder()
            .WithUrl(NavigationManager.ToAbsoluteUri("/signalr/api/v2/system"), options =>
            {
                // The token is requested each time the client connects. A failed request throws,
                // which fails StartAsync, and that failure is logged below.
                options.AccessTokenProvider = async () =>
                {
                    var tokenResult = await TokenProvider.RequestAccessToken();

                    if (tokenResult.TryGetToken(out var token))
                    {
                        return token.Value;
                    }
                    else
                    {
                        throw new Exception("Unable to obtain access token");
                    }
                };
            })
            .WithAutomaticReconnect()
            .ConfigureLogging(p =>
            {
                // Client-side SignalR logging goes to the injected provider, at Error level and
                // above only.
                p.AddProvider(LoggerProvider);
                p.SetMinimumLevel(LogLevel.Error);
            })
            .AddNewtonsoftJsonProtocol()
            .Build();

        _systemHubConnection.On<JObject>("OnMetrics", _ => { });
        _systemHubConnection.On<JObject>("OnAudit", _ => { });
        _systemHubConnection.On<JObject>("OnAlarm", _ => { });
        _systemHubConnection.On<JObject>("OnEvent", _ => { });


        // Each pushed status overwrites the cache entry for its Index. A bad entry is logged, and
        // the rest are still stored. The whole array is then handed to Hub subscribers without
        // waiting on the publish.
        _systemHubConnection.On<Status[]>("OnStatus", data =>
        {
            Logger.LogDebug(data);
            foreach (var status in data)
            {
                try
                {
                    Statuses[status.Index] = status;
                }
                catch (Exception ex)
                {
                    Logger.LogError(ex, "Unable to assign status to cache " + status.Index);
                }
            }

            Hub.PublishAsync(data);
        });
        _systemHubConnection.On<JObject, JObject>("OnCredentialAccessLevelAsync", (state, data) =>
        {
        });
        try
        {
            // WithAutomaticReconnect covers only connections lost after a successful start, so a
            // failure here leaves the hub disconnected apart from the log entry.
            await _systemHubConnection.StartAsync();
        }
        catch (Exception ex)
        {
            Logger.LogError(ex, "Unable to start system hub connection");
        }
    }

    /// <summary>
    /// The connection is null only if StartSignalRConnection never got as far as building it.
    /// </summary>
    async ValueTask IAsyncDisposable.DisposeAsync()
    {
        if (_systemHubConnection != null)
        {
            await _systemHubConnection.DisposeAsync();
        }
    }
}
