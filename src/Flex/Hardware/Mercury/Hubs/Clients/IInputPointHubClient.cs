/*
 * Single callback reporting an input point notification state and whether it succeeded.
 */
using Flex.API.Hubs;
using System.Threading.Tasks;

namespace Flex.Hardware.Mercury.Hubs.Clients
{
    public interface IInputPointHubClient
    {
        Task OnInputPointAsync(NotificationState notificationState, bool success);
    }
}
