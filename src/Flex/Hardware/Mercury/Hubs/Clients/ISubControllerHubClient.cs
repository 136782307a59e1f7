/*
 * Single callback reporting a subcontroller notification state and whether it succeeded.
 */
using Flex.API.Hubs;
using System.Threading.Tasks;

namespace Flex.Hardware.Mercury.Hubs.Clients
{
    public interface ISubControllerHubClient
    {
        Task OnSubControllerAsync(NotificationState notificationState, bool success);
    }
}
