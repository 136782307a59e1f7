/*
 * Single callback reporting a channel notification state and whether it succeeded.
 */
using Flex.API.Hubs;
using System.Threading.Tasks;

namespace Flex.Hardware.Mercury.Hubs.Clients
{
    public interface IChannelHubClient
    {
        Task OnChannelAsync(NotificationState notificationState, bool success);
    }
}
