using System.Collections.Generic;
using System.Threading.Tasks;
using Flex.API.DataObjects;

namespace Flex.API.Hubs.Clients;

/// <summary>
/// What the system hub's clients hear about companies.
/// </summary>
public interface ICompanyHubClient
{
    Task OnCompanyAsync(NotificationState notificationState, Company data);
}
