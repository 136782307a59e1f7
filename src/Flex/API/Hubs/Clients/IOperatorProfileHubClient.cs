using System.Collections.Generic;
using System.Threading.Tasks;
using Flex.API.DataObjects;

namespace Flex.API.Hubs.Clients;

/// <summary>
/// What the system hub's clients hear about operator profiles.
/// </summary>
public interface IOperatorProfileHubClient
{
    Task OnOperatorProfileAsync(NotificationState notificationState, OperatorProfile data);
}
