/*
 * Draws no markup of its own. It cascades itself as a CascadingValue<BSStepper> around its child
 * content, so step labels and content blocks inside receive it as Parent.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
namespace BlazorStrap;
[Authorize]
public class BSStepper : CodeBSStepper
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<BSStepper>>(0);
        builder.AddAttribute(1, "Value", this);
        // Sequence 3 is numbered within the inner fragment's own builder.
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddContent(3, ChildContent)));
        builder.CloseComponent();
    }
}
