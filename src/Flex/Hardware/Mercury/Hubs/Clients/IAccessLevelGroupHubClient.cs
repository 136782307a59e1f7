/*
 * Single callback reporting an access level group notification state and its success.
 */
using Flex.API.Hubs;
using System.Threading.Tasks;

namespace Flex.Hardware.Mercury.Hubs.Clients
{
    public interface IAccessLevelGroupHubClient
    {
        Task OnAccessLevelGroupAsync(NotificationState notificationState, bool success);
    }
}
