using System.Collections.Generic;
using System.Threading.Tasks;
using Flex.API.DataObjects;

namespace Flex.API.Hubs.Clients;

/// <summary>
/// What the system hub's clients hear about cardholder groups.
/// </summary>
public interface ICardholderGroupsHubClient
{
    Task OnCardholderGroupAccessLevelAsync(NotificationState notificationState, bool data);

    Task OnCardholderMemberAsync(NotificationState notificationState, IEnumerable<GroupMember> data);
}
