/*
 * Renders one empty canvas element with data-type radial-gauge, followed by every attribute the
 * caller passed; it differs from LinearGauge only in that data-type.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
namespace Flex.Client.Components.CanvasGauges;
[Authorize]
public class RadialGauge : BaseGauge
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "canvas");
        builder.AddAttribute(1, "data-type", "radial-gauge");
        builder.AddMultipleAttributes(2, Attributes);
        builder.CloseElement();
    }
}
