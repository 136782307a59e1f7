/*
 * Single callback reporting an elevator notification state and whether it succeeded.
 */
using Flex.API.Hubs;
using System.Threading.Tasks;

namespace Flex.Hardware.Mercury.Hubs.Clients
{
    public interface IElevatorHubClient
    {
        Task OnElevatorAsync(NotificationState notificationState, bool success);
    }
}
