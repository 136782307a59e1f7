/*
 * Polls the API on a timer for dashboard widget data and publishes to the hub only the widgets
 * whose hash differs from the last published set. StartPolling first cancels any running loop. It
 * then picks an interval from the server-reported database size, which is fetched once and cached.
 * Each tick requests either all widgets or those of one hardware item, optionally under a parent
 * key. The cancellation token source and the widget cache are shared by the loop, StopPolling and
 * Dispose, and stopping clears the cache so the next run publishes everything again.
 */
using Flex.Client.DataObjects.Dashboard.Widgets;
using Flex.Client.DataObjects.Responses;
using Flex.Client.Logging;
using Flex.Client.Services.Abstractions;
using Flex.Common.PubSub.Services.Abstractions;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json;

namespace Flex.Client.Services;

public class WidgetPollingProvider : IWidgetProvider, IDisposable
{
    #region Private Data Members

    private readonly IHttpClientFactory                      _clientFactory;
    private readonly Microsoft.Extensions.Logging.ILogger    _logger;
    /// <summary>
    /// Holds the last widget set that was published successfully; it is null before the first
    /// publish and after StopPolling, which makes every widget count as changed.
    /// </summary>
    private          IDashboardWidget[]                      _cachedWidgets;
    /// <summary>
    /// Shared by StartPolling, StopPolling and Dispose; it is reused or replaced each time polling
    /// restarts.
    /// </summary>
    private          CancellationTokenSource?                _pollingCancellationToken;
    /// <summary>
    /// Holds the lowercased size label from the server; it is fetched on first use and kept for the
    /// life of the instance.
    /// </summary>
    private          string?                                 _databaseSize;

    #endregion

    #region Properties, Indexers

    public IHub Hub { get; }

    #endregion

    #region Constructor

    public WidgetPollingProvider
    (
        IHttpClientFactory clientFactory,
        IHub hub,
        Microsoft.Extensions.Logging.ILogger<WidgetPollingProvider> logger
    ) => (_clientFactory, Hub, _logger) = (clientFactory, hub, logger);

    public void Dispose()
    {
        // Cancelling ends the running polling loop at its next wait on the timer.
        _pollingCancellationToken?.Cancel();

        GC.SuppressFinalize( this );
    }

    #endregion

    public Task Init()
    {
        return Task.CompletedTask;
    }

    #region Event-Driven Methods

    public void StartPolling()
    {
        StartPolling(null, null, null);
    }

    /// <summary>
    /// Because this is async void, callers cannot await it or observe its failures, so every
    /// exception is caught and logged here. An empty hardwareType selects the dashboard-wide
    /// request.
    /// </summary>
    public async void StartPolling(string? hardwareType, Guid? uniqueKey, Guid? parentKey)
    {
        try
        {
            _logger.LogInformation( "Start Polling" );
            await StopPolling().ConfigureAwait( false );

            // TryReset reuses the source while it has not been cancelled; after StopPolling has
            // cancelled it, TryReset fails and a fresh source is created.
            if (_pollingCancellationToken == null || !_pollingCancellationToken.TryReset())
                _pollingCancellationToken = new CancellationTokenSource();
            
            var token = _pollingCancellationToken.Token;

            // The interval is read once, before the timer is created, so it stays fixed for this
            // loop; for example, a "medium" database gives 5 s for one item and 30 s for the
            // dashboard.
            var timeSpan = await PollingRate( hardwareType, uniqueKey );

            using var timer     = new PeriodicTimer( timeSpan );
            var       firstTick = true;

            // The firstTick flag runs the body at once instead of waiting a full interval for the
            // first tick.
            while (firstTick || await timer.WaitForNextTickAsync( token ).ConfigureAwait( false ))
            {
                if (firstTick)
                    firstTick = false;

                try
                {
                    using var httpClient = _clientFactory.CreateClient( "API" );

                    JSendResponse response;

                    if (!string.IsNullOrEmpty( hardwareType ) && uniqueKey != Guid.Empty)
                    {
                        // An empty parent key requests the item on its own; any other value is
                        // added as the parentKey query parameter.
                        if (parentKey == Guid.Empty)
                        {
                            response = await httpClient
                                            .GetJsendAsync( $"/ui/dashboard/widgets/{hardwareType}/{uniqueKey}?settingsOnly=false" )
                                            .ConfigureAwait( false );
                        }
                        else
                        {
                            response = await httpClient
                                            .GetJsendAsync( $"/ui/dashboard/widgets/{hardwareType}/{uniqueKey}?settingsOnly=false&parentKey={parentKey}" )
                                            .ConfigureAwait( false );
                        }
                    }
                    else
                    {
                        response = await httpClient
                                        .GetJsendAsync( "/ui/dashboard/widgets?settingsOnly=false" )
                                        .ConfigureAwait( false );
                    }

                    // Checked again after the await so that a response arriving after cancellation
                    // is discarded.
                    if (response.IsSuccess() && !token.IsCancellationRequested)
                    {
                        // The empty array is passed as a default value, and the converter builds
                        // the concrete widget types behind the interface.
                        IDashboardWidget[] widgets = response.Deserialize<IDashboardWidget[]>(new IDashboardWidget[] { }, new WidgetJsonCreationConverter());

                        var changedWidgets = new List<IDashboardWidget>();

                        foreach (var widget in widgets)
                        {
                            // Widgets are matched to the cache by Name and compared by GetHash;
                            // for example, with a cache of A and B, a response of A (same hash), B
                            // (new hash) and C publishes B and C.
                            var cachedItem = _cachedWidgets?.FirstOrDefault( p => p.Name == widget.Name );

                            if (cachedItem == null || cachedItem.GetHash() != widget.GetHash())
                                changedWidgets.Add( widget );
                        }

                        if (changedWidgets.Any() && !token.IsCancellationRequested)
                        {
                            try
                            {
                                await Hub.PublishAsync( new WidgetEvent() { HardwareType = hardwareType ?? string.Empty, UniqueKey = uniqueKey ?? Guid.Empty, Widgets = changedWidgets.ToArray() } )
                                         .ConfigureAwait( false );

                                // The whole response replaces the cache only after a successful
                                // publish, so a failed publish sends the same changes again on the
                                // next tick.
                                _cachedWidgets = widgets;
                            }
                            catch (Exception e)
                            {
                                _logger.LogError( "Error serializing dashboard widgets" );
                                _logger.LogError( e );
                            }
                        }
                    }
                }
                catch (OperationCanceledException) { }
                catch (Exception e)
                {
                    // Any other error cancels the token, so the next WaitForNextTickAsync throws
                    // and the loop ends; polling stays stopped until StartPolling runs again.
                    _pollingCancellationToken.Cancel();
                    _logger.LogError( e );
                }
            }
        }
        catch (OperationCanceledException) { }
        catch (Exception e)
        {
            _logger.LogError( e );
        }
    }

    public Task StopPolling()
    {
        _pollingCancellationToken?.Cancel();
        // Clearing the cache makes the next polling run publish every widget as changed.
        _cachedWidgets = null;

        return Task.CompletedTask;
    }

    private async Task<TimeSpan> PollingRate(string? hardwareType, Guid? uniqueKey)
    {
        // Only the first call queries the API; later calls reuse the cached size.
        if (string.IsNullOrEmpty( _databaseSize ))
        {
            using var client = _clientFactory.CreateClient( "API" );

            var response = await client.GetJsendAsync( "/ui/dashboard/databaseSize" ).ConfigureAwait( false );

            _databaseSize = response.Deserialize<string>().ToLower();
        }

        // Single-item polling runs faster than dashboard-wide polling; an unrecognised size falls
        // back to the slowest interval in each table, 15 s or 60 s.
        if (!string.IsNullOrEmpty( hardwareType ) && uniqueKey != Guid.Empty)
        {
            return _databaseSize switch
            {
                    "small"      => TimeSpan.FromSeconds( 1 ),
                    "medium"     => TimeSpan.FromSeconds( 5 ),
                    "large"      => TimeSpan.FromSeconds( 10 ),
                    "extralarge" => TimeSpan.FromSeconds( 15 ),
                    _            => TimeSpan.FromSeconds( 15 )
            };
        }

        return _databaseSize switch
        {
                "small"      => TimeSpan.FromSeconds( 15 ),
                "medium"     => TimeSpan.FromSeconds( 30 ),
                "large"      => TimeSpan.FromSeconds( 45 ),
                "extralarge" => TimeSpan.FromSeconds( 60 ),
                _            => TimeSpan.FromSeconds( 60 )
        };
    }

    #endregion
}
