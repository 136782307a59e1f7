/*
 * Renders CodeBSTag's settings through a DynamicElement: the element name from Tag, the computed
 * classes from classname, any unmatched attributes and the child content.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BlazorStrap
{
    [Authorize]
    public class BSTag : CodeBSTag
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<BlazorStrap.Util.Components.DynamicElement>(0);
            builder.AddMultipleAttributes(1, UnknownParameters);
            builder.AddAttribute(2, "TagName", Tag);
            builder.AddAttribute(3, "class", classname);
            // Sequence 5 is numbered within the inner fragment's builder.
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(content => content.AddContent(5, ChildContent)));
            builder.CloseComponent();
        }
    }
}
