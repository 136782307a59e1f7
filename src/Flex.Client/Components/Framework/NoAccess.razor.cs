/*
 * Renders a fixed overlay card with the logo and a message telling an authenticated operator that
 * they have no rights to this feature. It has no parameters or state.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Flex.Client.Components.Framework;

[Authorize]
public class NoAccess : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // All of the markup is emitted as a single frame at sequence 0, and none of it changes
        // from one render to the next.
        __builder.AddMarkupContent(0, "<div class=\"loading-overlay\"><div class=\"col-md-4 mx-auto\"><div class=\"card-group\"><div class=\"card p-4 bg-white text-dark\"><div class=\"card-body text-center\"><img class=\"img-fluid\" src=\"/assets/images/logo.png\" alt=\"Flex UI logo\">\r\n\t\t\t\t\t<div class=\"card-body\"><p class=\"text-muted\">Operator Authenticated</p>\r\n\t\t\t\t\t\t<div><p class=\"text-muted\">You, currently, do not have rights to this feature.</p>\r\n\t\t\t\t\t\t\t<p class=\"text-muted\">Please wait or see your administrator.</p></div></div></div></div></div></div></div>");
    }
}
