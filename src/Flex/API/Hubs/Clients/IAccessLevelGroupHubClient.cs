/*
 * Declares the client callback that receives an access level group with its notification state.
 */
using System.Threading.Tasks;
namespace Flex.API.Hubs.Clients {

  public interface IAccessLevelGroupHubClient {
    Task OnAccessLevelGroupAsync(NotificationState notificationState, Flex.API.DataObjects.AccessLevelGroup data);
  }
}
