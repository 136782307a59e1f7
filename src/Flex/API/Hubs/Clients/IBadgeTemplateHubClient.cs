/*
 * Declares the client callback that receives a notification state and a success flag.
 */
using System.Threading.Tasks;
namespace Flex.API.Hubs.Clients {

  public interface IBadgeTemplateHubClient {
    Task OnBadgeTemplateAsync(NotificationState notificationState, bool success);
  }
}
