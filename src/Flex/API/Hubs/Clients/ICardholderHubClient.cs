using System.Collections.Generic;
using System.Threading.Tasks;
using Flex.API.DataObjects;

namespace Flex.API.Hubs.Clients;

/// <summary>
/// What the system hub's clients hear about cardholders.
/// </summary>
public interface ICardholderHubClient
{
    Task OnCardholderAccessLevelAsync(NotificationState notificationState, bool data);

    Task OnCardholderPhotoAsync(NotificationState notificationState, Photo data);
}
