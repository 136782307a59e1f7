/*
 * Parameters for a connector line between step labels: ClassName is bs-stepper-line plus the
 * caller's Class, and unmatched attributes are captured for the markup.
 */
using BlazorComponentUtilities;
using Microsoft.AspNetCore.Components;
using RenderTreeBuilder = Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder;

namespace BlazorStrap;

public class CodeBSStepperLine : ComponentBase
{
    [Parameter(CaptureUnmatchedValues = true)]
    public IDictionary<string, object> UnknownParameters { get; set; }

    public string ClassName
    {
        get
        {
            var builder = new CssBuilder("bs-stepper-line");
            builder.AddClass(Class);
            return builder.Build();
        }
    }

    [Parameter]
    public string Class { get; set; }
}
