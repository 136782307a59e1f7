using System.Collections.Generic;
using System.Threading.Tasks;
using Flex.API.DataObjects;

namespace Flex.API.Hubs.Clients;

/// <summary>
/// What the system hub's clients hear about operators.
/// </summary>
public interface IOperatorsHubClient
{
    Task OnOperatorAsync(NotificationState notificationState, Operator data);
}
