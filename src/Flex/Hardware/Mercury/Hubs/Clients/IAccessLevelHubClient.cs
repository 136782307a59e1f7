/*
 * Single callback reporting an access level notification state and whether it succeeded.
 */
using Flex.API.Hubs;
using System.Threading.Tasks;

namespace Flex.Hardware.Mercury.Hubs.Clients
{
    public interface IAccessLevelHubClient
    {
        Task OnAccessLevelAsync(NotificationState notificationState, bool success);
    }
}
