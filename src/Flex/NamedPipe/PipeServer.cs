/*
 * Serves any number of pipe clients at once, with one line of JSON per message. StartAsync runs an
 * accept loop on the thread pool. The loop creates a new server instance for each connection and
 * gives it its own ServeAsync task. That task registers the client's writer in _clients under a
 * fresh id and announces it with a Connected notification. It then publishes each parsed line
 * through a new scope until the client disconnects, and finally removes the client. Send and
 * SendAll write through _clients from any thread, and StopAsync cancels the shared token and
 * disposes the writers.
 */
using System.Collections.Concurrent;
using System.IO.Pipes;
using Flex.Messaging.Specification;
using Flex.NamedPipe.Interfaces;
using Flex.NamedPipe.Messages;
using Gurock.SmartInspect;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Flex.NamedPipe;

/// <summary>
/// The relay's named pipe: every line a client writes is one InteropMessage in JSON, published as a
/// notification; every Message sent goes to the client as one line of JSON.
/// </summary>
public class PipeServer : IPipeServer<InteropMessage>, IHostedService
{
    private readonly string _pipeName;
    private readonly IServiceScopeFactory _scopes;
    private readonly ISession _logger;
    /// <summary>
    /// Keyed by the id created in ServeAsync. Send to an id that is no longer present returns
    /// silently.
    /// </summary>
    private readonly ConcurrentDictionary<string, StreamWriter> _clients = new();
    /// <summary>
    /// Shared by the accept loop and every client loop. The tokens handed to StartAsync and
    /// StopAsync are not used.
    /// </summary>
    private readonly CancellationTokenSource _stop = new();
    private Task _listener;

    public PipeServer(string pipeName, IServiceScopeFactory scopes, ISession<PipeServer> logger)
    {
        _pipeName = pipeName;
        _scopes = scopes;
        _logger = logger;
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        _listener = Task.Run(() => ListenAsync(_stop.Token));
        return Task.CompletedTask;
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        // Disposing a writer also closes its pipe. That ends the client's pending read with an
        // exception that ServeAsync swallows.
        _stop.Cancel();
        foreach (var client in _clients.Values)
            client.Dispose();
        // ContinueWith absorbs a faulted or cancelled loop, so StopAsync does not rethrow it.
        if (_listener is not null)
            await _listener.ContinueWith(_ => { });
    }

    public void SendAll(Message message)
    {
        foreach (var clientId in _clients.Keys)
            Send(clientId, message);
    }

    public void Send(string clientId, Message message)
    {
        if (!_clients.TryGetValue(clientId, out var writer))
            return;
        try
        {
            // The lock keeps concurrent sends from interleaving their lines on one pipe.
            lock (writer)
                writer.WriteLine(JsonConvert.SerializeObject(message));
        }
        catch (Exception ex)
        {
            // A failed write, such as one to a broken pipe, is logged, so SendAll goes on to the
            // next client.
            _logger.LogException(nameof(Send), ex);
        }
    }

    private async Task ListenAsync(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            try
            {
                // A new instance on each pass lets a further client connect while earlier ones are
                // still being served.
                var pipe = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                await pipe.WaitForConnectionAsync(cancellationToken);
                _ = Task.Run(() => ServeAsync(pipe, cancellationToken));
            }
            catch (OperationCanceledException)
            {
                break;
            }
            catch (Exception ex)
            {
                _logger.LogException(nameof(ListenAsync), ex);
                // Waits one second before retrying. ContinueWith keeps a cancel during the wait
                // from throwing, and the loop test then exits.
                await Task.Delay(1000, cancellationToken).ContinueWith(_ => { });
            }
        }
    }

    private async Task ServeAsync(NamedPipeServerStream pipe, CancellationToken cancellationToken)
    {
        var clientId = Guid.NewGuid().ToString("N");
        using (pipe)
        using (var reader = new StreamReader(pipe))
        {
            // Registered before the Connected notice, so a handler can answer that id at once.
            _clients[clientId] = new StreamWriter(pipe) { AutoFlush = true };
            try
            {
                await PublishAsync(new InteropMessage { Message = "Connected", Source = "PipeServer", Data = new JObject { ["ClientId"] = clientId } });
                string line;
                while ((line = await reader.ReadLineAsync(cancellationToken)) is not null)
                {
                    if (string.IsNullOrWhiteSpace(line))
                        continue;
                    try
                    {
                        // Only JSON errors are caught here, so a bad line is logged and skipped
                        // without closing the connection.
                        await PublishAsync(JsonConvert.DeserializeObject<InteropMessage>(line));
                    }
                    catch (JsonException ex)
                    {
                        _logger.LogException(nameof(ServeAsync), ex);
                    }
                }
            }
            catch (Exception ex) when (ex is OperationCanceledException or IOException or ObjectDisposedException)
            {
            }
            finally
            {
                _clients.TryRemove(clientId, out _);
            }
        }
    }

    private async Task PublishAsync(InteropMessage message)
    {
        using var scope = _scopes.CreateScope();
        // One scope per message, disposed once the publish has finished.
        await scope.ServiceProvider.GetRequiredService<IPublisher>().Publish(message);
    }
}
