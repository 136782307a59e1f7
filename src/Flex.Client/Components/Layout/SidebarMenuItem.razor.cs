/*
 * Renders one sidebar link that can hide itself based on the user's rights. When a right is given,
 * it reads cached user info and sets visibility from that right. With no right given, or no cached
 * user info, the item stays visible.
 */
using Flex.Client.DataObjects.Privileges;
using Flex.Client.Services.Abstractions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;

namespace Flex.Client.Components.Layout;

[Authorize]
public partial class SidebarMenuItem : ComponentBase
{
    [Inject] private IStorageCaching _storage { get; set; } = null!;
    [Parameter] public NavLinkMatch Match { get; set; } = NavLinkMatch.All;

    private bool _visible = true;

    [Parameter] public string? Url { get; set; }
    [Parameter] public string? Name { get; set; }
    [Parameter] public string? IconFilename { get; set; }
    [Parameter] public UserRights? UserRight { get; set; } = null;
    [Parameter] public RenderFragment? CustomIcon { get; set; }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        if (!UserRight.HasValue)
            return;

        var userInfo = await _storage.Retrieve<UserInfo>()!;
        if (userInfo is null)
            return;

        // The UserInfo indexer returns whether the user holds this right.
        _visible = userInfo[UserRight.Value];
    }
}
