/*
 * Single callback reporting a monitor point group notification state and its success.
 */
using Flex.API.Hubs;
using System.Threading.Tasks;

namespace Flex.Hardware.Mercury.Hubs.Clients
{
    public interface IMonitorPointGroupHubClient
    {
        Task OnMonitorPointGroupAsync(NotificationState notificationState, bool success);
    }
}
