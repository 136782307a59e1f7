/*
 * Single callback reporting a driver notification state and whether it succeeded.
 */
using Flex.API.Hubs;
using System.Threading.Tasks;

namespace Flex.Hardware.Mercury.Hubs.Clients
{
    public interface IDriverHubClient
    {
        Task OnDriverAsync(NotificationState notificationState, bool success);
    }
}
