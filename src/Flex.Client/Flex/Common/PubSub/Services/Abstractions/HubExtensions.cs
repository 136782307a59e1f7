using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

namespace Flex.Common.PubSub.Services.Abstractions;

public static class HubExtensions
{
    /// <summary>
    /// Hands the signed-in user's access token to the hub's subscribers of it.
    /// </summary>
    public static Task Authorization(this IHub hub, AccessToken token) => hub.PublishAsync(token);
}
