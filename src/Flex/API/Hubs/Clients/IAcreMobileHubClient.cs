namespace Flex.API.Hubs.Clients;

/// <summary>
/// The controller that broadcasts through this interface sends nothing yet.
/// </summary>
public interface IAcreMobileHubClient
{
}
