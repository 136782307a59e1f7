/*
 * Relays audit events raised through MediatR to every connected SignalR client: each
 * notification's audit is mapped with AutoMapper to the API's Audit data object and broadcast
 * under the hub method name OnAudit.
 */
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using MediatR;
using Flex.API.DataObjects;
using Flex.Audit;
using Flex.SignalR;
using Microsoft.AspNetCore.SignalR;

namespace Flex.API.Handlers;

public class AuditNotificationHandler : INotificationHandler<AuditNotification>
{
    private readonly IHubContext<SystemHub> _hubContext;
    private readonly IMapper _mapper;
    
    public AuditNotificationHandler(IHubContext<SystemHub> hubContext, IMapper mapper)
    {
        _hubContext = hubContext;
        _mapper = mapper;
    }
    
    public async Task Handle(AuditNotification notification, CancellationToken cancellationToken)
    {
        var audit = _mapper.Map<DataObjects.Audit>(notification.Audit);
        // Sent to all clients at once, with no per-user filtering.
        await _hubContext.Clients.All.SendAsync(nameof(ISystemHub.OnAudit), audit, cancellationToken);
    }
}
