/*
 * Hub client contract for input points: NotificationState and a success flag in one Task method.
 */
using Flex.API.Hubs;
using Flex.Hardware.DataObjects;
using System.Threading.Tasks;

namespace Flex.Hardware.Hubs.Clients
{
    public interface IInputPointHubClient
    {
        Task OnInputPointHardwareAsync(NotificationState notificationState, bool success);
    }
}
