using System.Collections.Generic;
using System.Threading.Tasks;
using Flex.API.DataObjects;

namespace Flex.API.Hubs.Clients;

/// <summary>
/// What the system hub's clients hear about credentials.
/// </summary>
public interface ICredentialHubClient
{
    Task OnCredentialAsync(NotificationState notificationState, Credential data);

    Task OnCredentialAccessLevelAsync(NotificationState notificationState, bool data);

    Task OnCredentialHardwareAsync(NotificationState notificationState, bool data);
}
