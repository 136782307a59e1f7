/*
 * Forwards a relay queue message to an outbound message queue created for the notification's
 * target, converting its JSON payload to a Message first. Any failure in creating, converting or
 * sending is logged and swallowed, and the returned task is always already completed.
 */
using Flex.Messaging;
using Flex.Messaging.Specification;
using Flex.Relay.Messages;

using Gurock.SmartInspect;

using MediatR;

namespace Flex.Relay.Handlers;
public class QueueMessageHandler : INotificationHandler<RelayQueueMessage>
{
    private readonly ISession _logger;

    public QueueMessageHandler(ISession<QueueMessageHandler> logger)
    {
        _logger = logger;
    }

    public Task Handle(RelayQueueMessage notification, CancellationToken cancellationToken)
    {
        try
        {
            IMessageQueue mq = MessageQueueFactory.CreateOutbound(notification.Target);
            var message = notification.Message.ToObject<Message>();
            mq.Send(message);
        }
        catch (Exception ex)
        {
            _logger.LogException(nameof(Handle), ex);
        }

        return Task.CompletedTask;
    }
}
