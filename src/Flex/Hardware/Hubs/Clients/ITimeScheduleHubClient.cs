/*
 * Hub client contract for time schedules: NotificationState and a success flag, one method.
 */
using Flex.API.Hubs;
using Flex.Hardware.DataObjects;
using System.Threading.Tasks;

namespace Flex.Hardware.Hubs.Clients
{
    public interface ITimeScheduleHubClient
    {
        Task OnTimeScheduleHardwareAsync(NotificationState notificationState, bool success);
    }
}
