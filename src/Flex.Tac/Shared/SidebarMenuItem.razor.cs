/*
 * Parameters for one sidebar link: its URL, label and icon file.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;

namespace Flex.AspNetCore.Shared;

public partial class SidebarMenuItem
{
    [Parameter]
    public string? Url { get; set; }

    [Parameter]
    public string? Name { get; set; }

    [Parameter]
    public string? IconFilename { get; set; }

    /// <summary>
    /// Defaults to All, so the link is active only when the whole URL matches.
    /// </summary>
    [Parameter]
    public NavLinkMatch Match { get; set; } = NavLinkMatch.All;
}
