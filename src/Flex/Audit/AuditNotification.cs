/*
 * MediatR notification that carries an audit record to its handlers. FlexAudit.NotifyAsync
 * publishes it.
 */
using Flex.EntityFrameworkCore;
using MediatR;

namespace Flex.Audit;

public class AuditNotification : INotification
{
    public AuditNotification(FlexV2Audit audit)
    {
        Audit = audit;
    }
    
    public FlexV2Audit Audit { get; }
    
}
