/*
 * Declares the client callback that receives an audit record with its notification state.
 */
using System.Threading.Tasks;

namespace Flex.API.Hubs.Clients
{
    public interface IAuditHistoryHubClient
    {
        Task OnAuditHistoryAsync(NotificationState notificationState, Flex.API.DataObjects.Audit data);
    }
}
