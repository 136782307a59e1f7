/*
 * Renders one labelled filter column for a filter options row: a small paragraph with Description
 * above the caller's ChildContent.
 */
using BlazorStrap;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;

namespace Flex.Client.Components.Shared;

[Authorize]
public class FilterCardItem : ComponentBase
{
    [Parameter] public string Description { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }
    
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<BSCol>(0);
        // XS 12 and MD 3 are column spans out of 12, so an item fills the width on small screens
        // and four fit side by side from medium up, where mb-md-0 drops the bottom margin.
        __builder.AddAttribute(1, "XS", "12");
        __builder.AddAttribute(2, "MD", "3");
        __builder.AddAttribute(3, "Class", "mb-2 mb-md-0");
        __builder.AddAttribute(4, "ChildContent", (RenderFragment)(col =>
        {
            col.OpenComponent<BSTag>(5);
            col.AddAttribute(6, "TagType", TagType.Paragraph);
            col.AddAttribute(7, "Class", "small mb-2");
            col.AddAttribute(8, "ChildContent", (RenderFragment)(tag =>
            {
                tag.AddContent(9, Description);
            }));
            col.CloseComponent();
            col.AddContent(10, ChildContent);
        }));
        __builder.CloseComponent();
    }
}
