/*
 * Forwards each pipe message carried by a MediatR notification to every client of the injected
 * pipe server, and finishes synchronously.
 */
using Flex.NamedPipe.Interfaces;
using Flex.NamedPipe.Messages;
using Flex.Relay.Messages;
using MediatR;

namespace Flex.Relay.Handlers;

public class DraravanPipeMessageHandler:INotificationHandler<DraravanPipeMessage>
{
    private readonly IPipeServer<InteropMessage> _pipeServer;

    public DraravanPipeMessageHandler(IPipeServer<InteropMessage> pipeServer)
    {
        _pipeServer = pipeServer;
    }

    public Task Handle(DraravanPipeMessage notification, CancellationToken cancellationToken)
    {
        // A null notification or a null message is dropped without error.
        if (notification?.Message == null) return Task.CompletedTask;
        _pipeServer.SendAll(notification.Message);
        return Task.CompletedTask;
    }
}
