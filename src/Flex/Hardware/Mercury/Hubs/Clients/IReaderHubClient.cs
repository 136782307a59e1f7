/*
 * Single callback reporting a reader notification state and whether it succeeded.
 */
using Flex.API.Hubs;
using System.Threading.Tasks;

namespace Flex.Hardware.Mercury.Hubs.Clients
{
    public interface IReaderHubClient
    {
        Task OnReaderAsync(NotificationState notificationState, bool success);
    }
}
