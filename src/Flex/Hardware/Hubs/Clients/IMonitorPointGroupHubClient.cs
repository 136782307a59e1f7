/*
 * Hub client contract for monitor point groups: one Task method taking NotificationState and a
 * success flag.
 */
using Flex.API.Hubs;
using Flex.Hardware.DataObjects;
using System.Threading.Tasks;

namespace Flex.Hardware.Hubs.Clients
{
    public interface IMonitorPointGroupHubClient
    {
        Task OnMonitorPointGroupHardwareAsync(NotificationState notificationState, bool success);
    }
}
