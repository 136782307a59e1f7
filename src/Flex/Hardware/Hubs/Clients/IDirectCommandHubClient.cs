/*
 * Hub client contract: one Task method passing a NotificationState and a success flag.
 */
using Flex.API.Hubs;
using Flex.Hardware.DataObjects;
using System.Threading.Tasks;

namespace Flex.Hardware.Hubs.Clients
{
    public interface IDirectCommandHubClient
    {
        Task OnDirectCommandAsync(NotificationState notificationState, bool success);
    }
}
