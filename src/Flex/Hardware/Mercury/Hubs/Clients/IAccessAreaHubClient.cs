/*
 * Single callback reporting an access area notification state and whether it succeeded.
 */
using Flex.API.Hubs;
using System.Threading.Tasks;

namespace Flex.Hardware.Mercury.Hubs.Clients
{
    public interface IAccessAreaHubClient
    {
        Task OnAccessAreaAsync(NotificationState notificationState, bool success);
    }
}
