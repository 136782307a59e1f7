/*
 * Renders an img whose source is Filename under assets/icons, so Filename "arrow-down-blue.svg"
 * gives src "assets/icons/arrow-down-blue.svg", with optional class and style passed through.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Flex.Client.Components.Shared;

[Authorize]
public class Icon : ComponentBase
{
    [Parameter] public string Filename { get; set; }
    [Parameter] public string Class { get; set; }
    [Parameter] public string Style { get; set; }
    
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "img");
        __builder.AddAttribute(1, "src", $"assets/icons/{Filename}");
        __builder.AddAttribute(2, "class", Class);
        __builder.AddAttribute(3, "style", Style);
        __builder.CloseElement();
    }
}
