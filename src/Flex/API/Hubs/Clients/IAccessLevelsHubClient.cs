/*
 * Declares the client callback that receives a credential access level with its notification
 * state.
 */
using System.Threading.Tasks;
namespace Flex.API.Hubs.Clients {

  public interface IAccessLevelsHubClient {
    Task OnAccessLevelAsync(NotificationState notificationState, Flex.API.DataObjects.CredentialAccessLevel data);
  }
}
