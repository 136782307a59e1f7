/*
 * Pushes a notification's status to every SignalR client under "OnStatus", but only when the
 * notification is flagged AddOrUpdate and holds a status; any failure is logged and swallowed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Flex.SignalR;
using Gurock.SmartInspect;
using MediatR;
using Microsoft.AspNetCore.SignalR;

namespace Flex.Hardware.Notifications.Status
{
    public class SignalRPublisher
    {
        private readonly ISession<SignalRPublisher> _logger;
        private readonly IHubContext<SystemHub> _hubContext;

        public SignalRPublisher(ISession<SignalRPublisher> logger, IHubContext<SystemHub> hubContext)
        {
            _logger = logger;
            _hubContext = hubContext;
        }

        public async Task Handle(Message notification, CancellationToken cancellationToken)
        {
            try
            {
                // SendCoreAsync takes the array as its argument list, so clients receive the
                // single Status as one argument.
                if (notification.AddOrUpdate && notification.Status != null)
                    await _hubContext.Clients.All.SendCoreAsync("OnStatus", new [] { notification.Status }, cancellationToken);
            }
            catch (Exception e)
            {
                // Logging instead of rethrowing lets the handler complete normally after a failed
                // send.
                _logger.LogException(nameof(Handle), e);
            }
        }
    }
}
