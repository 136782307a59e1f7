/*
 * Hub client contract for events: a NotificationState plus a description string, in one method.
 */
using Flex.API.Hubs;
using Flex.Hardware.DataObjects;
using System.Threading.Tasks;

namespace Flex.Hardware.Hubs.Clients
{
    public interface IEventHubClient
    {
        Task OnEventHardwareAsync(NotificationState notificationState, string description);
    }
}
