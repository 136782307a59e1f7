/*
 * Handles each status notification by storing it in the status provider. It then broadcasts to all
 * SignalR clients only the entries whose stored data changed. A missing notification or status is
 * ignored, and failures are logged together with the status that caused them instead of being
 * passed on.
 */
using Flex.Hardware.DataObjects;
using Flex.Hardware.Services.Abstractions;
using Flex.SignalR;
using Gurock.SmartInspect;
using MediatR;
using Microsoft.AspNetCore.SignalR;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Status = Flex.Hardware.Interop.Status;

namespace Flex.Hardware.Notifications.Status
{
    public class StatusHandler : INotificationHandler<Message>
    {
        private readonly ISession _logger;
        private readonly IStatusProvider _statusProvider;
        private readonly IHubContext<SystemHub> _hubContext;

        public StatusHandler(ISession<StatusHandler> logger, IStatusProvider statusProvider, IHubContext<SystemHub> hubContext)
        {
            _logger = logger;
            _statusProvider = statusProvider;
            _hubContext = hubContext;
        }

        public async Task Handle(Message notification, CancellationToken cancellationToken)
        {
            if(notification?.Status == null)
                return;

            try
            {
                // ToArray runs the provider call once, so the emptiness check and the broadcast
                // see the same entries. The result is empty when the status merged into an
                // existing entry without changing its hash.
                var updated = _statusProvider.AddOrUpdate(notification.Status).ToArray();

                if (updated.Any())
                    await _hubContext.Clients.All.SendAsync("OnStatus", updated, cancellationToken);
            }
            catch (Exception e)
            {
                // The status is logged before the exception so the failing payload can be found;
                // neither is rethrown.
                _logger.LogObject("Status", notification.Status);
                _logger.LogException(nameof(Handle), e);
            }
        }
    }
}
