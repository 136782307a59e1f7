using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Flex.Client.Components.Layout;

/// <summary>
/// Bare layout of the sign-in, loading and not-found pages: the page on the blue background, with
/// no navigation.
/// </summary>
public class EmptyLayout : LayoutComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<style>body { background: #007FA3; }</style>");
        builder.AddContent(1, Body);
    }
}
