/*
 * Single callback reporting a controller notification state and whether it succeeded.
 */
using Flex.API.Hubs;
using System.Threading.Tasks;

namespace Flex.Hardware.Mercury.Hubs.Clients
{
    public interface IControllerHubClient
    {
        Task OnControllerAsync(NotificationState notificationState, bool success);
    }
}
