using System.Collections.Generic;
using System.Threading.Tasks;
using Flex.API.DataObjects;

namespace Flex.API.Hubs.Clients;

/// <summary>
/// What the system hub's clients hear about settings.
/// </summary>
public interface ISettingsHubClient
{
    Task OnSettingsAsync(NotificationState notificationState, DataObjects.Settings.Settings data);
}
