/*
 * Client type that TimeScheduleSetController's BroadcastController base is built on:
 * NotificationState plus a success flag, in one method.
 */
using Flex.API.Hubs;
using Flex.Hardware.DataObjects;
using System.Threading.Tasks;

namespace Flex.Hardware.Hubs.Clients
{
    public interface ITimeScheduleSetHubClient
    {
        Task OnTimeScheduleSetHardwareAsync(NotificationState notificationState, bool success);
    }
}
