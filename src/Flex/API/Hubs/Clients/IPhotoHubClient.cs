using System.Collections.Generic;
using System.Threading.Tasks;
using Flex.API.DataObjects;

namespace Flex.API.Hubs.Clients;

/// <summary>
/// What the system hub's clients hear about photos.
/// </summary>
public interface IPhotoHubClient
{
    Task OnPhotoAsync(NotificationState notificationState, Photo data);

    Task OnPhotosAsync(NotificationState notificationState, IEnumerable<Photo> data);
}
