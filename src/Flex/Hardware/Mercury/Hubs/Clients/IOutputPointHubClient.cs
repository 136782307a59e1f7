/*
 * Single callback reporting an output point notification state and whether it succeeded.
 */
using Flex.API.Hubs;
using System.Threading.Tasks;

namespace Flex.Hardware.Mercury.Hubs.Clients
{
    public interface IOutputPointHubClient
    {
        Task OnOutputPointAsync(NotificationState notificationState, bool success);
    }
}
