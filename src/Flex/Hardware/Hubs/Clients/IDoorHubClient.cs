/*
 * Hub client contract for doors: a NotificationState plus a success flag, in one Task method.
 */
using Flex.API.Hubs;
using Flex.Hardware.DataObjects;
using System.Threading.Tasks;

namespace Flex.Hardware.Hubs.Clients
{
    public interface IDoorHubClient
    {
        Task OnDoorHardwareAsync(NotificationState notificationState, bool success);
    }
}
