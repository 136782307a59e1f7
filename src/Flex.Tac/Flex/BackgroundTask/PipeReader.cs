using System.IO.Pipes;
using Flex.Common.PubSub.Services.Abstractions;
using Gurock.SmartInspect;

namespace Flex.BackgroundTask;

/// <summary>
/// Listens on the pipe of the SmartInspect pipe protocol: every session that connects gets its own
/// reader, and each packet it sends is published on the hub.
/// </summary>
public class PipeReader
{
    private readonly IHub _hub;
    private readonly string _pipename;

    public PipeReader(IHub hub, string pipename)
    {
        _hub = hub;
        _pipename = pipename;
    }

    public async Task RunAsync(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            var pipe = new NamedPipeServerStream(_pipename, PipeDirection.In,
                NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            try
            {
                await pipe.WaitForConnectionAsync(cancellationToken);
            }
            catch (OperationCanceledException)
            {
                await pipe.DisposeAsync();
                return;
            }
            _ = Task.Run(() => Read(pipe, cancellationToken));
        }
    }

    private void Read(NamedPipeServerStream pipe, CancellationToken cancellationToken)
    {
        using var stop = cancellationToken.Register(pipe.Dispose);
        using var reader = new BinaryReader(pipe);
        Packet packet;
        // Not awaited: a subscriber that waits stops no reading, and so holds up no session that
        // writes to the pipe.
        while ((packet = ReadPacket(reader)) != null)
            _ = PublishAsync(packet);
    }

    private async Task PublishAsync(Packet packet)
    {
        try
        {
            await _hub.PublishAsync(packet);
        }
        catch (Exception)
        {
            // A subscriber that fails loses this packet; the others keep the pipe. Not logged:
            // the log would come back through this pipe.
        }
    }

    private static Packet ReadPacket(BinaryReader reader)
    {
        try
        {
            return Packet.Read(reader);
        }
        catch (Exception e) when (e is IOException or ObjectDisposedException or InvalidDataException)
        {
            return null;
        }
    }
}
