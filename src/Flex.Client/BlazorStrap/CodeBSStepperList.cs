/*
 * Parameters for the header that holds step labels: ClassName is bs-stepper-header plus the
 * caller's Class. Steps receive a BSStepperList as their cascading Parent, and IsVertical and
 * ChildContent are taken as plain parameters.
 */
using BlazorComponentUtilities;
using Microsoft.AspNetCore.Components;
using RenderTreeBuilder = Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder;

namespace BlazorStrap;

public class CodeBSStepperList : ComponentBase
{
    [Parameter(CaptureUnmatchedValues = true)]
    public IDictionary<string, object> UnknownParameters { get; set; }

    protected string ClassName
    {
        get
        {
            var builder = new CssBuilder("bs-stepper-header");
            builder.AddClass(Class);
            return builder.Build();
        }
    }

    [Parameter]
    public bool IsVertical { get; set; }

    [Parameter]
    public string Class { get; set; }

    [Parameter]
    public RenderFragment ChildContent { get; set; }
}
