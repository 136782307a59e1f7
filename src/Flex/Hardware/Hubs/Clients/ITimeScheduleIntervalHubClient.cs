/*
 * Client type of TimeScheduleIntervalController's BroadcastController base: one method with
 * NotificationState and success flag.
 */
using Flex.API.Hubs;
using System.Threading.Tasks;

namespace Flex.Hardware.Hubs.Clients
{
    public interface ITimeScheduleIntervalHubClient
    {
        Task OnTimeScheduleIntervalHardwareAsync(NotificationState notificationState, bool success);
    }
}
