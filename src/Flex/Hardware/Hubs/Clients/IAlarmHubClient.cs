/*
 * Hub client contract: one Task method passing a NotificationState and a description string.
 */
using Flex.API.Hubs;
using Flex.Hardware.DataObjects;
using System.Threading.Tasks;

namespace Flex.Hardware.Hubs.Clients
{
    public interface IAlarmHubClient
    {
        Task OnAlarmHardwareAsync(NotificationState notificationState, string description);
    }
}
