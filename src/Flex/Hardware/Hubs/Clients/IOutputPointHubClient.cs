/*
 * Hub client contract for output points: one Task method with NotificationState and success flag.
 */
using Flex.API.Hubs;
using Flex.Hardware.DataObjects;
using System.Threading.Tasks;

namespace Flex.Hardware.Hubs.Clients
{
    public interface IOutputPointHubClient
    {
        Task OnOutputPointHardwareAsync(NotificationState notificationState, bool success);
    }
}
