/*
 * Renders nothing, and on initialization navigates to the login route with the current address
 * escaped into returnUrl, so that login can send the user back.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Flex.Client.Components.Shared;

[Authorize]
public class RedirectToLogin : ComponentBase
{
    [Inject] private NavigationManager Navigation { get; set; }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
    }

    protected override void OnInitialized() =>
        Navigation.NavigateTo($"authentication/login?returnUrl={Uri.EscapeDataString(Navigation.Uri)}");
    
}
