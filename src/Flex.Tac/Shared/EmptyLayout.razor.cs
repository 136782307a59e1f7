/*
 * A layout that renders the page's Body right after a style block setting the document body's
 * background color, with no navbar or sidebar.
 */
using Microsoft.AspNetCore.Components;

namespace Flex.AspNetCore.Shared;

public class EmptyLayout : LayoutComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.AddMarkupContent(0, "<style>\r\n    body {\r\n        background: #007FA3;\r\n    }\r\n</style>\r\n\r\n");
        __builder.AddContent(1, Body);
    }
}
