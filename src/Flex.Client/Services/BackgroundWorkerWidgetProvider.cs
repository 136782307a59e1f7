/*
 * Bridges dashboard widget updates from a web worker into the hub. Init gets an access token to
 * authorize the hub, starts a worker loaded with the listed assemblies, routes its messages to
 * OnWorkerMessage and then creates the WidgetPolling background service. Both StartPolling
 * overloads run Init first when the worker or service is still missing, then pass the app's base
 * URI and any hardware filter to the service inside the worker. Each JSON message the worker posts
 * becomes a WidgetEvent that is published on Hub.
 */
using BlazorWorker.WorkerBackgroundService;
using Flex.Client.DataObjects.Dashboard.Widgets;
using Flex.Client.Logging;
using Newtonsoft.Json;

namespace Flex.Client.Services;

public class BackgroundWorkerWidgetProvider : IWidgetProvider, IDisposable
{
    private readonly ILogger _logger;
    private readonly NavigationManager _navigationManager;
    private readonly IWorkerFactory _workerFactory;
    /// <summary>
    /// Assigned last in Init, so it stays null until setup has finished; StartPolling and
    /// StopPolling check it.
    /// </summary>
    private IWorkerBackgroundService<WidgetPolling> _backgroundService;
    private readonly IAccessTokenProvider _provider;
    private IWorker _worker;
    /// <summary>
    /// Makes sure the worker and service are released at most once, however often Dispose is
    /// called.
    /// </summary>
    private bool _disposedValue;

    public BackgroundWorkerWidgetProvider(ILogger<BackgroundWorkerWidgetProvider> logger, NavigationManager navigationManager, IWorkerFactory workerFactory, IHub hub, IAccessTokenProvider provider)
    {
        _logger = logger;
        _navigationManager = navigationManager;
        _workerFactory = workerFactory;
        Hub = hub;
        _provider = provider;
    }

    public IHub Hub { get; }

    public async Task Init()
    {
        ValueTask<AccessTokenResult> result = _provider.RequestAccessToken();
        AccessTokenResult tokenResult = await result;
        // When no token is available the hub is left unauthorized, but worker setup still
        // continues.
        if (tokenResult.TryGetToken(out AccessToken? token))
        {
            await Hub.Authorization(token);
        }

        // The worker runs in its own runtime, so every assembly the polling code depends on is
        // listed here by file name to be loaded there.
        _worker = await _workerFactory.CreateAsync(o => o.AddAssemblies(
            "Flex.Client.Workers.dll",
            "Newtonsoft.Json.dll",
            "IdentityModel.dll",
            "IdentityModel.OidcClient.dll",
            "System.Net.Http.dll",
            "System.Security.Cryptography.X509Certificates.dll",
            "System.Net.Primitives.dll",
            "System.Text.Encodings.Web.dll",
            "System.Diagnostics.Tracing.dll",
            "System.Diagnostics.DiagnosticSource.dll",
            "System.Runtime.CompilerServices.Unsafe.dll",
            "System.Security.Cryptography.Algorithms.dll",
            "Microsoft.Extensions.DependencyInjection.Abstractions.dll",
            "Microsoft.Extensions.DependencyInjection.dll",
            "Microsoft.Extensions.Http.dll",
            "Microsoft.Extensions.Logging.Abstractions.dll",
            "Microsoft.Extensions.Logging.dll",
            "Microsoft.Extensions.Metadata.dll",
            "Microsoft.Extensions.Options.dll",
            "Microsoft.Extensions.Primitives.dll"
        ));
        // Every string message the worker posts is delivered to OnWorkerMessage.
        await _worker.SetMessageHandlerAsync(OnWorkerMessage);

        _backgroundService = await _worker.CreateBackgroundServiceAsync<WidgetPolling>();
    }

    /// <summary>
    /// Unfiltered polling: the three hardware arguments are passed as null.
    /// </summary>
    public async void StartPolling()
    {
        if (_worker == null || _backgroundService == null)
        {
            await Init();
        }

        // BaseUri is read into a local, so the expression sent to the worker carries a plain
        // string value.
        string baseUri = _navigationManager.BaseUri;

        await _backgroundService.RunAsync(p => p.StartPolling(baseUri, null, null, null));
    }

    /// <summary>
    /// Filtered polling: the hardware type and keys are passed through unchanged, and any of them
    /// may be null.
    /// </summary>
    public async void StartPolling(string? hardwareType, Guid? uniqueKey, Guid? parentKey)
    {
        if (_worker == null || _backgroundService == null)
        {
            await Init();
        }

        string baseUri = _navigationManager.BaseUri;

        await _backgroundService.RunAsync(p => p.StartPolling(baseUri, hardwareType, uniqueKey, parentKey));
    }

    public async Task StopPolling()
    {
        // Does nothing if Init never completed, so it can be called before polling has started.
        if (_worker != null && _backgroundService != null)
        {
            await _backgroundService.RunAsync(p => p.StopPolling());
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            // With disposing false, nothing is released but the instance is still marked as
            // disposed.
            if (disposing)
            {
                _backgroundService?.DisposeAsync();
                _worker?.DisposeAsync();
            }

            _disposedValue = true;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The converter builds the event object from the JSON. Any deserialization or publish error is
    /// logged and swallowed, so one bad message does not escape the worker's message callback.
    /// </summary>
    private void OnWorkerMessage(object sender, string json)
    {
        try
        {
            WidgetEvent? widgetEvent = JsonConvert.DeserializeObject<WidgetEvent>(json, new WidgetJsonCreationConverter());
            Hub.PublishAsync(widgetEvent);
        }
        catch (Exception exception)
        {
            _logger.LogError(exception);
        }
    }
}
