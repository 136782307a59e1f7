/*
 * Attaches access tokens to outgoing HTTP requests aimed under the navigation base URI or the host
 * base address, asking for the flex_api, profile and email scopes.
 */
using Flex.Client.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;

namespace Flex.Client.Services
{
	public class AuthorizationMessageHandlers : AuthorizationMessageHandler
	{
		public AuthorizationMessageHandlers(
			IAccessTokenProvider provider,
			NavigationManager navigation,
			IWebAssemblyHostEnvironment hostEnvironment)
			: base(provider, navigation)
		{
			ConfigureHandler(
				new[] { navigation.BaseUri, hostEnvironment.BaseAddress },
				new[] { "flex_api", "profile", "email" });
		}
	}
}
