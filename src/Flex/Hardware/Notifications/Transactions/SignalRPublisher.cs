/*
 * Forwards alarm and event notifications to every connected SignalR client, alarms under "OnAlarm"
 * and events under "OnEvent", and skips any whose payload is null. Each handler catches and logs
 * its own failure, so a failed send is not thrown back to the publisher.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Flex.SignalR;
using Gurock.SmartInspect;
using MediatR;
using Microsoft.AspNetCore.SignalR;

namespace Flex.Hardware.Notifications.Transactions
{
    public class SignalRPublisher : INotificationHandler<AlarmMessage>, INotificationHandler<EventMessage>
    {
        private readonly ISession<SignalRPublisher> _logger;
        private readonly IHubContext<SystemHub> _hubContext;

        public SignalRPublisher(ISession<SignalRPublisher> logger, IHubContext<SystemHub> hubContext)
        {
            _logger = logger;
            _hubContext = hubContext;
        }

        public async Task Handle(AlarmMessage notification, CancellationToken cancellationToken)
        {
            try
            {
                // A message whose payload deserialized to null is dropped without a broadcast.
                if (notification.Alarm != null)
                    await _hubContext.Clients.All.SendAsync("OnAlarm", notification.Alarm, cancellationToken);
            }
            catch (Exception e)
            {
                _logger.LogException(nameof(Handle), e);
            }
        }

        /// <summary>
        /// Follows the same pattern as the alarm handler, for events.
        /// </summary>
        public async Task Handle(EventMessage notification, CancellationToken cancellationToken)
        {
            try
            {
                if (notification.Event != null)
                    await _hubContext.Clients.All.SendAsync("OnEvent", notification.Event, cancellationToken);
            }
            catch (Exception e)
            {
                _logger.LogException(nameof(Handle), e);
            }
        }
    }
}
