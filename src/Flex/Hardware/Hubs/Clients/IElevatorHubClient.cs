/*
 * Hub client contract for elevators: one Task method with NotificationState and success flag.
 */
using Flex.API.Hubs;
using Flex.Hardware.DataObjects;
using System.Threading.Tasks;

namespace Flex.Hardware.Hubs.Clients
{
    public interface IElevatorHubClient
    {
        Task OnElevatorHardwareAsync(NotificationState notificationState, bool success);
    }
}
