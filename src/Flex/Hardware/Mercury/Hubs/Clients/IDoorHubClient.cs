/*
 * Single callback reporting a door notification state and whether it succeeded.
 */
using Flex.API.Hubs;
using System.Threading.Tasks;

namespace Flex.Hardware.Mercury.Hubs.Clients
{
    public interface IDoorHubClient
    {
        Task OnDoorAsync(NotificationState notificationState, bool success);
    }
}
